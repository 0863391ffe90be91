/*
 * Backs a wizard step that returns a previously issued quantity for one material requisition line
 * row. The constructor builds the Previous, Next and Cancel commands, a form showing the issued
 * quantity and the quantity to un-issue, and the title, then subscribes to wizard navigation
 * events. Pressing Next runs OnNext, which calls TrySaveAsync to check that the entered amount is
 * positive and no larger than what was issued. If the check fails, the field is marked invalid and
 * the action becomes None. On CloseWizard with pending changes, the update handler forgets them,
 * and the subscription is removed on navigating away.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.Data;
using WelriVio.Utility;
using Prism.Events;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
    /// <summary>
    ///     View model for the material quick unissue dialog
    /// </summary>
    public class MaterialUnIssueDialogItemViewModel : ExecutionInstanceViewModel, IWizardStep
    {
        /// <summary>
        /// Name passed to the form builder to identify this dialog's form.
        /// </summary>
        private const string UnIssueDialogFormName = "MaterialUnIssueDialog";
        /// <summary>
        /// Bound row whose QtyIssued and QtyToIssue drive both the form and the check in
        /// TrySaveAsync, so a row must be assigned before Next is pressed.
        /// </summary>
        private MobileMaterialReqLineRow _material;
        private double _unIssue;
        private readonly IUpdateHandler _updateHandler;
        private readonly IFormController _formController;
        private WelriVio.UI.Forms.Form _materialUnIssueDialogForm;
        private string _formTitleText;
        /// <summary>
        /// Exposed through Commands and filled once in the constructor, in the order Previous,
        /// Next, Cancel.
        /// </summary>
        private readonly ObservableCollection<WizardCommand> _commands = new ObservableCollection<WizardCommand>();

        /// <summary>
        ///     Extended constructor to create view model
        /// </summary>
        /// <param name="updateHandler">instance implementing IUpdateHandler</param>
        /// <param name="eventAggregator">instance implementing IEventAggregator</param>
        /// <param name="formController">instance implementing IFormController</param>
        /// <param name="workTaskContext">instance implementing IWorkTaskContext</param>
        public MaterialUnIssueDialogItemViewModel(IUpdateHandler updateHandler, IEventAggregator eventAggregator, IFormController formController, IWorkTaskContext workTaskContext)
            : base(workTaskContext, eventAggregator)
        {
            _updateHandler = updateHandler;
            _formController = formController;
            // SetupForm depends on _formController, so these calls come after the field
            // assignments.
            SetupWizardCommands();
            SetupForm();
            UpdateFormTitleText();

            // Binds to the WizardNavigationEventArgs overload. OnNavigatedFrom passes the same
            // method group to Unsubscribe, which removes it.
            EventAggregator.GetEvent<WizardNavigationEvent>().Subscribe(OnWizardNavigationCancelEvent);
        }
        private void OnWizardNavigationCancelEvent(WizardNavigationEventArgs obj)
        {
            // Passes only the wizard state on to the overload that decides whether to discard
            // changes.
            OnWizardNavigationCancelEvent(obj.CurrentWizardState);
        }

        private async void OnWizardNavigationCancelEvent(WizardState obj)
        {
            // Changes are discarded only when the wizard closes and only when there are unsaved changes.
            if(obj == WizardState.CloseWizard && HasChanges)
                await CancelChangesAsync();
        }

        /// <inheritdoc />
        protected override void OnCancelChanges()
        {
            // Called through CancelChangesAsync, and drops the pending edits held by the update
            // handler.
            _updateHandler.ForgetChanges();
        }

        /// <summary>
        ///     Material
        /// </summary>
        public MobileMaterialReqLineRow Material
        {
            get { return _material; }
            set
            {
                if (_material != value)
                {
                    _material = value;
                    OnPropertyChanged(() => Material);
                }
            }
        }

        /// <summary>
        ///     Title
        /// </summary>
        public string Title
        {
            // Step title and FormTitleText both use the Unissue text.
            get { return Resources.Unissue; }
        }

        /// <summary>
        ///     UnIssue
        /// </summary>
        public double UnIssue
        {
            get { return _unIssue; }
            set
            {
                if (_unIssue != value)
                {
                    _unIssue = value;
                    OnPropertyChanged(() => UnIssue);
                }
            }
        }

        private void SetupWizardCommands()
        {
            _commands.Add(WizardCommand.FromWizardAction(WizardAction.Previous));
            //Add the save button, but provide our special wizard action to perform validation checks
            var commitChanges = WizardCommand.FromWizardAction(WizardAction.Next);
            // Routes Next through OnNext, so the quantity is validated before the wizard advances.
            commitChanges.Action = OnNext;
            _commands.Add(commitChanges);
            _commands.Add(WizardCommand.FromWizardAction(WizardAction.Cancel));
        }
        private void SetupForm()
        {
            var builder = _formController.CreateFormBuilder<MaterialUnIssueDialogItemViewModel>(this, UnIssueDialogFormName);
            // Adds fields for the Material row. Only the two paths listed in SetLayout below are
            // placed on the form.
            builder.AddRowFields(x => x.Material, true);

            // The amount to un-issue is entered in the QtyToIssue field, so that field is
            // relabelled with the un-issue text.
            builder.GetField(builder.Path(x => x.Material.QtyToIssue)).Name = Resources.QuantityToUnIssue;
            // Two rows: the issued quantity first as reference, then the entry field below it.
            builder.SetLayout(
                new[]
                {
                    new[] { builder.Path(x => x.Material.QtyIssued) },
                    new[] { builder.Path(x => x.Material.QtyToIssue) },
                }
            );

            // Turns off designer use for this form before it is exposed through
            // MaterialUnIssueDialogForm.
            builder.Form.IsDesignerAllowed = false;
            MaterialUnIssueDialogForm = builder.Form;
        }

        /// <summary>
        ///     Form - Instance property as the form is per Title, and not per page.
        /// </summary>
        public WelriVio.UI.Forms.Form MaterialUnIssueDialogForm
        {
            get { return _materialUnIssueDialogForm; }
            set
            {
                if (_materialUnIssueDialogForm != value)
                {
                    _materialUnIssueDialogForm = value;
                    OnPropertyChanged(() => MaterialUnIssueDialogForm);
                }
            }
        }

        /// <summary>
        ///    Form Title text
        /// </summary>
        public string FormTitleText
        {
            get
            {
                return _formTitleText;
            }

            set
            {
                if (_formTitleText != value)
                {
                    _formTitleText = value;
                    OnPropertyChanged(() => FormTitleText);
                }
            }
        }

        /// <summary>
        /// Update the FormTitleText
        /// </summary>
        private void UpdateFormTitleText()
        {
          FormTitleText = Resources.Unissue;
        }

        public IEnumerable<WizardCommand> Commands
        {
            get { return _commands; }
        }

        /// <summary>
        /// Awaits the range check. If it passes, arg is unchanged and Next proceeds.
        /// </summary>
        private async Task OnNext(WizardCommandArgs arg)
        {
            if (await TrySaveAsync() == false)
            {
                // With the action set to None, Next leads to no wizard navigation, so the user
                // stays on the step with the error shown.
                arg.WizardAction = WizardAction.None;
            }
        }

        /// <summary>
        /// Attempt to save changes.
        /// Return True if the quantity is above zero and not more than the quantity issued
        /// </summary>
        /// <returns>Boolean indicating success</returns>
        public Task<bool> TrySaveAsync()
        {
            // Example with QtyIssued 5: a QtyToIssue of 3 or 5 passes, while 6, 0 or -1 fail. If
            // either value is null, both lifted comparisons are false and the check fails.
            if (Material.QtyToIssue <= Material.QtyIssued && Material.QtyToIssue > 0)
            {
               return Task.FromResult(true);
            }
            
            // The path string matches the field that SetupForm placed with builder.Path(x =>
            // x.Material.QtyToIssue).
            MaterialUnIssueDialogForm.SetFieldInvalid("Material.QtyToIssue", new[] { Resources.UnIssueQuantityError });
            return Task.FromResult(false);
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            // Base handling runs first. Then the handler subscribed in the constructor is removed,
            // so wizard events no longer reach a page that has been left.
            base.OnNavigatedFrom(e, state);
            //Unregister event listeners
            EventAggregator.GetEvent<WizardNavigationEvent>().Unsubscribe(OnWizardNavigationCancelEvent);
        }
    }

}
