/*
 * Collects a reason for cancelling a task step as one wizard step, handing loading, validation,
 * saving and discarding to a CancelTaskStepReasonFormData it creates itself. Setting Options
 * starts a load, and HasChanges follows the form data through its PropertyChanged event. Next
 * saves when there are edits and only validates otherwise, stopping the navigation if that fails.
 * A WizardNavigationEvent that closes the wizard discards unsaved edits, and both subscriptions
 * made in the constructor are undone in OnNavigatedFrom.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.UI;
using WelriVio.UI.Forms;
using Prism.Events;
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
    public class CancelTaskStepDialogItemViewModel : ExecutionInstanceViewModel, IWizardStep
    {
        private readonly CancelTaskStepReasonFormData _formData;
        private CancelTaskStepOptions _options;
        public CancelTaskStepReasonFormData FormData => _formData;

        public string Title => FormData.Title;

        public CancelTaskStepOptions Options 
        { get => _options; 
            set
            {
                _options = value;
                // LoadReason is async void, so the setter returns before the load finishes, and
                // the Title notification comes only after it.
                LoadReason();
            } 
        }

        private readonly ObservableCollection<WizardCommand> _commands = new ObservableCollection<WizardCommand>();
        public System.Collections.Generic.IEnumerable<WizardCommand> Commands => _commands;

        public CancelTaskStepDialogItemViewModel(IDataHandler data, IEventAggregator eventAggregator, IUiController uiController, IWorkTaskContext workTaskContext)
                : base(workTaskContext, eventAggregator)
        {
            _formData = new CancelTaskStepReasonFormData(data, uiController);
            FormData.PropertyChanged += FormData_PropertyChanged;
            SetupWizardCommands();
            // This subscription pairs with the Unsubscribe in OnNavigatedFrom; both must stay
            // matched so a step left behind stops reacting to later wizard events.
            EventAggregator.GetEvent<WizardNavigationEvent>().Subscribe(OnWizardNavigationCancelEvent);
        }

        /// <summary>
        /// Mirrors the HasChanges value of the form data in this view model.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FormData.HasChanges))
                HasChanges = FormData.HasChanges;
        }

        public override void OnNavigatedFrom(Windows.UI.Xaml.Navigation.NavigationEventArgs e,
            System.Collections.Generic.IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            EventAggregator.GetEvent<WizardNavigationEvent>().Unsubscribe(OnWizardNavigationCancelEvent);
            FormData.PropertyChanged -= FormData_PropertyChanged;
        }

        private void SetupWizardCommands()
        {
            // Previous gets no Action here, unlike Next and Cancel.
            _commands.Add(WizardCommand.FromWizardAction(WizardAction.Previous));
            var next = WizardCommand.FromWizardAction(WizardAction.Next);
            next.Action = OnNext;
            _commands.Add(next);
            var cancel = WizardCommand.FromWizardAction(WizardAction.Cancel);
            cancel.Action = OnWizardCancel;
            _commands.Add(cancel);
        }

        private void OnWizardNavigationCancelEvent(WizardNavigationEventArgs obj)
        {
            OnWizardNavigationCancelEvent(obj.CurrentWizardState);
        }

        private async void OnWizardNavigationCancelEvent(WizardState obj)
        {
            // Changes are discarded only when the wizard closes and unsaved edits
            // exist.
            if (obj == WizardState.CloseWizard && HasChanges)
                await CancelChangesAsync();
        }

        private async Task OnNext(WizardCommandArgs arg)
        {
            // When acceptance fails, the requested action is replaced with None, so the Next
            // navigation does not go ahead.
            if (!await TryAcceptAsync())
                arg.WizardAction = WizardAction.None;
        }

        public async Task<bool> TryAcceptAsync()
        {
            // With no edits nothing is saved, yet validation still runs, so an untouched form must
            // be valid to move on.
            if (!HasChanges) return await ValidateAsync();
            return await SaveChangesAsync();
        }

        private async Task OnWizardCancel(WizardCommandArgs args)
        {
            // With nothing changed, SkipCancelText is set because no edits would be lost.
            if (!HasChanges)
                args.SkipCancelText = true;
            // Task.Yield only gives this handler an await to match the Task-returning Action
            // signature.
            await Task.Yield();
        }

        private async void LoadReason()
        {
            await FormData.LoadDataAsync(Options);
            // Title reads FormData.Title, so the notification is raised after the load has filled
            // it in.
            OnPropertyChanged(() => Title);
        }

        protected override Task<bool> OnValidateAsync()
        {
            // Validation, saving and discarding in these overrides all go straight to the form
            // data.
            return FormData.ValidateAsync();
        }
        protected override Task OnSaveChangesAsync()
        {
            return FormData.SaveChangesAsync();
        }
        protected override async Task OnCancelChangesAsync()
        {
            await FormData.CancelChangesAsync();
        }
    }
}
