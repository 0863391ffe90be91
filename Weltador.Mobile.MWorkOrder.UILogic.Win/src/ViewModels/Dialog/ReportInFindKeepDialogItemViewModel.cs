/*
 * View model for the report-in find/keep step of a wizard, wrapping a ReportInFindKeepFormData
 * that does the loading and saving. It exposes a single Next command, and a failed save cancels
 * the move. On navigation it notifies the work task context, loads the task into the form and then
 * picks a localised title. The title depends on whether the task comes from a pool keep and on the
 * execution instance state.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Windows.UI.Xaml.Navigation;
using static Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces.WizardCommand;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
    public class ReportInFindKeepDialogItemViewModel : ExecutionInstanceViewModel, IWizardStep, IWizardNavigationAware
    {
        private readonly ReportInFindKeepFormData _formData;
        private readonly IExecutionInstanceHandler _executionInstanceHandler;
        private string _title;

        /// <summary>
        /// Wizard commands shown for this step; SetupWizardCommands fills it once in the
        /// constructor.
        /// </summary>
        private readonly ObservableCollection<WizardCommand> _commands = new ObservableCollection<WizardCommand>();
        public ReportInFindKeepFormData FormData { get { return _formData; } }
        public string Title
        {
            get => _title;
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(() => Title);
                }
            }
        }

        public IEnumerable<WizardCommand> Commands => _commands;

        public ReportInFindKeepDialogItemViewModel(IDataHandler data, IUpdateHandler updateHandler,
                           IWorkTaskContext workTaskContext, IUiController uiController, IEventAggregator eventAggregator,
                           IExecutionInstanceHandler executionInstanceHandler, IDialogService dialogService, ISettings settings) : base(workTaskContext, eventAggregator)
        {
            _formData = new ReportInFindKeepFormData(data, updateHandler,
                            uiController, executionInstanceHandler, settings);
            _executionInstanceHandler = executionInstanceHandler;
            // Each instance gets its own new GUID string as its editing group.
            EditingGroup = Guid.NewGuid().ToString();

            SetupWizardCommands();
        }

        private void SetupWizardCommands()
        {
            // Next is the only command this step offers; its default wizard action is overridden
            // with the save check below.
            var nextCommand = FromWizardAction(WizardAction.Next);
            nextCommand.Action = OnNext;

            _commands.Add(nextCommand);
        }

        private async Task OnNext(WizardCommandArgs arg)
        {
            // Setting the action to None keeps the wizard on this step when the save reports
            // failure, so the user can correct the form.
            if (!await TrySaveAsync())
                arg.WizardAction = WizardAction.None;
        }

        public async Task<bool> TrySaveAsync()
        {
            return await FormData.SaveChangesAsync();
        }

        public void OnNavigatedFrom_W(NavigationEventArgs e, Object suspending, Dictionary<string, object> state)
        {
            OnNavigatedFrom(e, state);
        }

        public async void OnNavigatedTo_W(NavigationEventArgs e, NavigationMode navigationMode, IDictionary<string, object> state)
        {
            OnNavigatedTo(e, state);
            // The context is notified before the form loads, and the title is set last, after the
            // task is loaded.
            await WorkTaskContext.NotifyExecutionInstanceDetailsChanged();
            await _formData.LoadTask(WorkTaskContext.WorkTask);
            await SetTitle();

        }

        private async Task SetTitle()
        {
            // A pool keep task takes the PoolWork title whatever its execution instance state is.
            var isPoolType = await _executionInstanceHandler.IsFromPoolKeepTask(WorkTaskContext.WorkTask);
            if (isPoolType)
            {
                Title = Localisation.Properties.Resources.PoolWork;
                return;
            }
            // This reads WorkTask.JtExecutionInstance without a null check, so both must already
            // be set by the time this runs.
            var eiState = WorkTaskContext.WorkTask.JtExecutionInstance.Objstate;
            if (eiState != null)
            {
                // Example: a non-pool task in state Incompleted gets IncompleteWorkOrderProcess;
                // any state other than Cancelled or Incompleted gets CompleteWorkOrder.
                switch (eiState)
                {
                    case JtExecutionInstanceStates.Cancelled:
                        // The pool keep check is asked again here; if it returns true, the title
                        // is PoolWork and the method returns early.
                        var fromPoolKeep = await _executionInstanceHandler.IsFromPoolKeepTask(WorkTaskContext.WorkTask);
                        if (fromPoolKeep)
                        {
                            Title = Localisation.Properties.Resources.PoolWork;
                            return;
                        }
                        Title = Localisation.Properties.Resources.CancelWorkOrderProcess;
                        break;
                    case JtExecutionInstanceStates.Incompleted:
                        Title = Localisation.Properties.Resources.IncompleteWorkOrderProcess;
                        break;
                    default:
                        Title = Localisation.Properties.Resources.CompleteWorkOrder;
                        break;
                }
            }
            else
            {
                // A missing state is treated like a normal completion.
                Title = Localisation.Properties.Resources.CompleteWorkOrder;
            }
        }
    }
}
