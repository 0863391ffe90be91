/*
 * A wizard step about a parent/child work order. It builds a form with three fields: a read-only
 * parent work order, a copy-customer flag and a structure flag. The constructor sets up the
 * Previous, Next and Cancel commands, builds the form and sets the title text. It also subscribes
 * to wizard navigation, so that closing the wizard discards pending update-handler changes;
 * leaving the page removes that subscription. Setting ParentWO loads the work task details
 * asynchronously, and that load decides IsSeparate and whether the copy-customer field is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using WelriVio.Framework.Data;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
    public class ParentChildWorkOrderDialogItemViewModel : ExecutionInstanceViewModel, IWizardStep
    {
        /// <summary>
        /// Name passed to the form builder when SetupForm creates this step's form.
        /// </summary>
        private const string ParentChildDialogFormName = "ParentChildWorkOrderDialog";

        private readonly ObservableCollection<WizardCommand> _commands = new ObservableCollection<WizardCommand>();
        private readonly IDataHandler _data;
        private readonly IUpdateHandler _updateHandler;
        private readonly IFormController _formController;

        private bool _structure;
        /// <summary>
        /// Starts true and is recomputed only after a parent work order's details have loaded.
        /// </summary>
        private bool _isSeparate = true;
        private long? _parentWO;

        private ActiveWorkOrderRow _newWorkOrder;
        private bool _copyCustomerObjectAndContact;

        private Field _parentWOField;
        private Field _copyCustomerField;
        private Field _structureField;

        /// <summary>
        /// Stays null until the load started by setting ParentWO completes, which TrySaveAsync
        /// checks before reading it.
        /// </summary>
        private WorkTask _wt;
        private Form _form;
        private string _formTitleText;

        public ParentChildWorkOrderDialogItemViewModel(IDataHandler data,
            IUpdateHandler updateHandler, 
            IEventAggregator eventAggregator,
            IFormController formController,
            IWorkTaskContext workTaskContext
        ) : base(workTaskContext, eventAggregator)
        {
            _data = data;
            _updateHandler = updateHandler;
            _formController = formController;

            // SetupForm must run before ParentWO can trigger UpdateWorkOrder, because that method
            // writes to _copyCustomerField, which SetupForm assigns.
            SetupWizardCommands();
            SetupForm();
            UpdateFormTitleText();

            // The method group binds to the WizardNavigationEventArgs overload, and the same group
            // is unsubscribed in OnNavigatedFrom.
            EventAggregator.GetEvent<WizardNavigationEvent>().Subscribe(OnWizardNavigationCancelEvent);

        }

        private void OnWizardNavigationCancelEvent(WizardNavigationEventArgs obj)
        {
            // Unwraps the event args so the state check works on the WizardState alone.
            OnWizardNavigationCancelEvent(obj.CurrentWizardState);
        }

        /// <summary>
        /// Only the wizard closing discards changes; every other state is ignored, and nothing is
        /// forgotten when HasChanges is false.
        /// </summary>
        private async void OnWizardNavigationCancelEvent(WizardState obj)
        {
            if (obj != WizardState.CloseWizard)
            {
                return;
            }

            if (HasChanges)
            {
                await CancelChangesAsync();
            }
        }

        protected override void OnCancelChanges()
        {
            // The cancel hook throws away every change the update handler is holding, not only
            // those from this step.
            _updateHandler.ForgetChanges();
        }

        protected override bool OnValidate()
        {
            return true;
        }

        protected override Task<bool> OnValidateAsync()
        {
            return Task.FromResult(true);
        }

        public bool Structure
        {
            get => _structure;
            set => SetProperty(ref _structure, value);
        }
        public long? ParentWO
        {
            get => _parentWO;
            set
            {
                // The load runs on every non-null assignment, even one that repeats the current
                // value, because SetProperty's result is not checked. Assigning null keeps the
                // previously loaded _wt and IsSeparate.
                SetProperty(ref _parentWO, value);
                if(_parentWO != null)
                {
                    UpdateWorkOrder((long)_parentWO);
                }
            }
        }

        public bool IsSeparate
        {
            get => _isSeparate;
            set => SetProperty(ref _isSeparate, value);
        }

        public ActiveWorkOrderRow NewWorkOrder
        {
            get => _newWorkOrder;
            set => SetProperty(ref _newWorkOrder, value);
        }
        public bool CopyCustomerObjectAndContact
        {
            get => _copyCustomerObjectAndContact;
            set => SetProperty(ref _copyCustomerObjectAndContact, value);
        }
        private void SetupWizardCommands()
        {
            // Only Next gets a custom action; Previous and Cancel keep whatever behaviour
            // FromWizardAction gives them.
            _commands.Add(WizardCommand.FromWizardAction(WizardAction.Previous));
            var commandNext = WizardCommand.FromWizardAction(WizardAction.Next);
            commandNext.Action = OnNext;
            _commands.Add(commandNext);
            _commands.Add(WizardCommand.FromWizardAction(WizardAction.Cancel));
        }

        public IEnumerable<WizardCommand> Commands => _commands;


        private void SetupForm()
        {
            var form = _formController.CreateFormBuilder<ParentChildWorkOrderDialogItemViewModel>(this, ParentChildDialogFormName);

            form.AddField(x => x.ParentWO);
            form.AddField(x => x.CopyCustomerObjectAndContact);
            form.AddField(x => x.Structure);

            _parentWOField = form.GetField(form.Path(x => x.ParentWO));
            // Read-only, so the parent work order can only be set from code, never typed into the
            // form.
            _parentWOField.IsReadOnly = true;
            _copyCustomerField = form.GetField(form.Path(x => x.CopyCustomerObjectAndContact));
            _structureField = form.GetField(form.Path(x => x.Structure));

            //start layout
            form.SetLayout(new string[][]{
                new [] {form.Path(x => x.ParentWO)},
                new [] {form.Path(x => x.CopyCustomerObjectAndContact)},
                new [] {form.Path(x => x.Structure)},
            });

            // Stops the form's layout from being changed through the designer at run time.
            form.Form.IsDesignerAllowed = false;

            Form = form.Form;

        }
        /// <summary>
        /// Runs as async void, so the ParentWO setter returns before the details arrive, and
        /// IsSeparate and field visibility change later.
        /// </summary>
        private async void UpdateWorkOrder(long mobileWorkOrderSeq)
        {
            _wt = await _data.GetWorkTaskDetailsAsync(mobileWorkOrderSeq);
            // For example, a task whose ActiveWorkOrder is null gives IsSeparate false and hides
            // the copy-customer field; any non-null ActiveWorkOrder gives true and shows it.
            IsSeparate = _wt.ActiveWorkOrder == null ? false : true;

            _copyCustomerField.IsVisible = IsSeparate;
        }

        public Form Form
        {
            get => _form;
            set
            {
                // Change notification fires only when a different Form reference is assigned.
                if (_form != value)
                {
                    _form = value;
                    OnPropertyChanged(() => Form);
                }
            }
        }


        public string Title => Localisation.Properties.Resources.MyWork;

        public string FormTitleText
        {
            get => _formTitleText;
            set
            {
                if (_formTitleText != value)
                {
                    _formTitleText = value;
                    OnPropertyChanged(() => FormTitleText);
                }
            }
        }

        private void UpdateFormTitleText()
        {
            // The heading shown above the form always comes from the Unissue resource, separate
            // from Title.
            FormTitleText = Localisation.Properties.Resources.Unissue;
        }
        private async Task OnNext(WizardCommandArgs arg)
        {
            var result = await TrySaveAsync();
            if (!result)
            {
                // Setting WizardAction to None keeps the wizard on this step instead of moving
                // forward.
                arg.WizardAction = WizardAction.None;
            }
        }

        /// <summary>
        /// Always completes with true, so Next always advances; ActiveWorkOrder is read only
        /// once _wt has been loaded.
        /// </summary>
        public Task<bool> TrySaveAsync()
        {
            if (_wt != null && _wt.ActiveWorkOrder == null)
            {
                var state = _wt.ActiveWorkOrder;
            }

            return Task.FromResult(true);
        }

        public override void OnNavigatedTo(Windows.UI.Xaml.Navigation.NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);

        }

        public override void OnNavigatedFrom(Windows.UI.Xaml.Navigation.NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            // Once removed, closing the wizard after leaving this page no longer cancels changes
            // through this instance.
            EventAggregator.GetEvent<WizardNavigationEvent>().Unsubscribe(OnWizardNavigationCancelEvent);
        }
    }
}
