/*
 * A wizard step that edits EI form data on top of the details view model. It offers Previous, Next
 * and Cancel commands. Next either saves or validates the form, and holds the wizard on this step
 * when that fails. Cancel, or a wizard-wide close event, throws away unsaved edits. The step
 * listens for wizard navigation events from construction until OnNavigatedFrom_W unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails;
using WelriVio.UI.Forms;
using Prism.Events;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
    public class EiDetailsDialogItemViewModel<T> : EiDetailsViewModel<T>, IWizardNavigationAware, IWizardStep where T : EiFormData
    {
        public IEnumerable<WizardCommand> Commands
        {
            get
            {
                return _commands;
            }
        }
        /// <summary>
        /// Filled once by SetupWizardCommands and exposed read-only through Commands.
        /// </summary>
        private readonly ObservableCollection<WizardCommand> _commands = new ObservableCollection<WizardCommand>();

        public EiDetailsDialogItemViewModel(IWorkTaskContext workTaskContext, IEventAggregator eventAggregator) : base(workTaskContext, eventAggregator, null, null)
        {
            // The commands are built before the event subscription, so they exist before any
            // wizard event reaches this step.
            SetupWizardCommands();

            EventAggregator.GetEvent<WizardNavigationEvent>().Subscribe(OnWizardNavigationCancelEvent);
        }

        public void OnNavigatedFrom_W(NavigationEventArgs e, object suspending, Dictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            EventAggregator.GetEvent<WizardNavigationEvent>().Unsubscribe(OnWizardNavigationCancelEvent);
        }

        public virtual void OnNavigatedTo_W(NavigationEventArgs e, NavigationMode navigationMode, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
        }

        private void SetupWizardCommands()
        {
            // No Action is assigned here, unlike Next and Cancel.
            _commands.Add(WizardCommand.FromWizardAction(WizardAction.Previous));

            //moving forward
            var nextCommand = WizardCommand.FromWizardAction(WizardAction.Next);
            // Next and Cancel get custom actions; Previous keeps its default wizard
            // behaviour.
            nextCommand.Action = OnNext;

            _commands.Add(nextCommand);

            var cancelCommand = WizardCommand.FromWizardAction(WizardAction.Cancel);
            cancelCommand.Action = OnCancel;
            // The collection now holds Previous, Next and Cancel, in that order.
            _commands.Add(cancelCommand);
        }

        private async Task OnCancel(WizardCommandArgs arg)
        {
            // With no pending edits there is nothing to undo, so cancelling does nothing here.
            if (HasChanges)
            {
                await CancelChangesAsync();
            }
        }

        private void OnWizardNavigationCancelEvent(WizardNavigationEventArgs obj)
        {
            // Passes only the wizard state on to the overload that decides what to do.
            OnWizardNavigationCancelEvent(obj.CurrentWizardState);
        }

        private async void OnWizardNavigationCancelEvent(WizardState obj)
        {
            // Edits still unsaved when the wizard closes are discarded; forward moves save them
            // through OnNext.
            if (obj == WizardState.CloseWizard && HasChanges)
            {
                await CancelChangesAsync();
            }
        }

        private async Task OnNext(WizardCommandArgs arg)
        {
            var saved = await TrySaveAsync();

            if (!saved)
            {
                // Setting the action to None stops the wizard from moving on, so a failed save
                // keeps the user on this step.
                arg.WizardAction = WizardAction.None;
            }
        }        

        /// <summary>
        /// When there are edits, the result comes from the save. Otherwise it comes from
        /// validation. So an unchanged form that fails validation still returns false and blocks
        /// Next.
        /// </summary>
        public async Task<bool> TrySaveAsync()
        {
            if (HasChanges)
            {
                return await SaveChangesAsync();                
            }
            else
            {
                return await ValidateAsync();
            }
        }

        protected override Task<bool> OnValidateAsync()
        {
            // Validation is handed to the form data itself.
            return FormData.ValidateAsync();
        }
    }
}
