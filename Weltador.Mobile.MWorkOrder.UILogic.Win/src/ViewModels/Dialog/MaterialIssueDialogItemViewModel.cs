/*
 * Backs a wizard step where a quantity to issue is entered for one material requisition line row.
 * The constructor builds the Previous, Next and Cancel commands, a form bound to Material, and the
 * title, then subscribes to wizard navigation events. Pressing Next runs OnNext, which calls
 * TrySaveAsync to check the quantity; on failure it marks the field invalid and changes the action
 * to None. When the wizard reports CloseWizard with pending changes, the update handler is told to
 * forget them. The subscription is dropped when the page is navigated away from.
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
    ///     View model for the material quick issue dialog
    /// </summary>
    public class MaterialIssueDialogItemViewModel : ExecutionInstanceViewModel, IWizardStep
    {
        /// <summary>
        /// Name handed to the form builder to identify this dialog's form.
        /// </summary>
        private const string IssueDialogFormName = "MaterialIssueDialog";
        /// <summary>
        /// Row that the form fields are bound to. TrySaveAsync reads its QtyToIssue, so a row must
        /// be assigned before Next is pressed.
        /// </summary>
        private MobileMaterialReqLineRow _material;
        private double _issue;
        private readonly IUpdateHandler _updateHandler;
        private readonly IFormController _formController;
        private WelriVio.UI.Forms.Form _materialIssueDialogForm;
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
        public MaterialIssueDialogItemViewModel(IUpdateHandler updateHandler, IEventAggregator eventAggregator , IFormController formController, IWorkTaskContext workTaskContext)
            : base(workTaskContext, eventAggregator)
        {
            _updateHandler = updateHandler;
            _formController = formController;
            // SetupForm uses _formController, so these calls must follow the field assignments
            // above.
            SetupWizardCommands();
            SetupForm();
            UpdateFormTitleText();

            // The method group resolves to the WizardNavigationEventArgs overload. The same group
            // is passed to Unsubscribe in OnNavigatedFrom, which removes this handler.
            EventAggregator.GetEvent<WizardNavigationEvent>().Subscribe(OnWizardNavigationCancelEvent);
        }

        private void OnWizardNavigationCancelEvent(WizardNavigationEventArgs obj)
        {
            // Unwraps the wizard state and forwards it to the overload that decides whether to
            // discard changes.
            OnWizardNavigationCancelEvent(obj.CurrentWizardState);
        }

        private async void OnWizardNavigationCancelEvent(WizardState obj)
        {
            // Changes are discarded only when the wizard closes and there are unsaved changes, so
            // closing over an untouched step does no work.
            if(obj == WizardState.CloseWizard && HasChanges)
                await CancelChangesAsync();
        }

        /// <inheritdoc />
        protected override void OnCancelChanges()
        {
            // Runs when CancelChangesAsync proceeds, and discards the pending edits held by the
            // update handler.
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
            // Fixed step title from resources. It differs from FormTitleText, which is set to the
            // Issue text.
            get { return Resources.QuickIssue; }
        }

        /// <summary>
        ///     Issue
        /// </summary>
        public double Issue
        {
            get { return _issue; }
            set
            {
                if (_issue != value)
                {
                    _issue = value;
                    OnPropertyChanged(() => Issue);
                }
            }
        }

        private void SetupWizardCommands()
        {
            _commands.Add(WizardCommand.FromWizardAction(WizardAction.Previous));
            //Add the save button, but provide our special wizard action to perform validation checks
            var commitChanges = WizardCommand.FromWizardAction(WizardAction.Next);
            // Replaces the default Next behaviour with OnNext, so the quantity is checked before
            // the wizard moves on.
            commitChanges.Action = OnNext;
            _commands.Add(commitChanges);
            _commands.Add(WizardCommand.FromWizardAction(WizardAction.Cancel));
        }
        private void SetupForm()
        {
            var builder = _formController.CreateFormBuilder<MaterialIssueDialogItemViewModel>(this, IssueDialogFormName);
            // Adds fields for the Material row. Only the paths named in SetLayout below are placed
            // on the form.
            builder.AddRowFields(x => x.Material, true);

            // Relabels the quantity field with the quantity-to-issue text.
            builder.GetField(builder.Path(x => x.Material.QtyToIssue)).Name = Resources.QuantityToIssue;
            builder.SetLayout(
                new[]
                {
                    new[] { builder.Path(x => x.Material.QtyToIssue) },
                }
            );

            // Turns off designer use for this form before it is published through
            // MaterialIssueDialogForm.
            builder.Form.IsDesignerAllowed = false;
            MaterialIssueDialogForm = builder.Form;
        }

        /// <summary>
        ///     Form - Instance property as the form is per Title, and not per page.
        /// </summary>
        public WelriVio.UI.Forms.Form MaterialIssueDialogForm
        {
            get { return _materialIssueDialogForm; }
            set
            {
                if (_materialIssueDialogForm != value)
                {
                    _materialIssueDialogForm = value;
                    OnPropertyChanged(() => MaterialIssueDialogForm);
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
           FormTitleText = Resources.Issue;
        }

        public IEnumerable<WizardCommand> Commands
        {
            get { return _commands; }
        }

        /// <summary>
        /// Awaits the check. On success, arg is left untouched and the Next action goes ahead.
        /// </summary>
        private async Task OnNext(WizardCommandArgs arg)
        {
            if (await TrySaveAsync() == false)
            {
                // With the action set to None, Next causes no wizard navigation, so the step stays
                // open with the invalid field shown.
                arg.WizardAction = WizardAction.None;
            }
        }

        /// <summary>
        /// Attempt to save changes.
        /// Return True if a quantity to issue has been entered
        /// </summary>
        /// <returns>Boolean indicating success</returns>
        public Task<bool> TrySaveAsync()
        {
            // Null and 0 fail; 2.5 or any other nonzero value passes. No data is written here,
            // because the method only validates.
            if (Material.QtyToIssue == null || Material.QtyToIssue == 0)
            {
                // This path string names the same field that SetupForm places with builder.Path(x
                // => x.Material.QtyToIssue), so the error appears on that field.
                MaterialIssueDialogForm.SetFieldInvalid("Material.QtyToIssue", new[] { Resources.YouMustEnterQtyToIssue }); 
                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            // Base navigation handling runs first. Then the constructor's subscription is removed,
            // so a page that is no longer shown stops reacting to wizard events.
            base.OnNavigatedFrom(e, state);
            //Unregister event listeners
            EventAggregator.GetEvent<WizardNavigationEvent>().Unsubscribe(OnWizardNavigationCancelEvent);
        }
    }

}
