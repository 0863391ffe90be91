/*
 * Models one state of a work task's execution instance, supplying the default transitions, actions
 * and before/after hooks that concrete states override. The constructor stores the work task and
 * then calls BuildUp, which fills the protected service properties through the [InjectionMethod]
 * Initialize, so services are set before any derived constructor body runs. The Has* helpers pass
 * the task's sequence numbers to the data handler. Action filtering, the mandatory check and the
 * active-assignment limit all read the task's workflow configuration rows, which are loaded once
 * per instance and cached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Core.ExecutionStates
{
    /// <summary>
    /// This class represents an ExecutionInstance state base - only defines and re-uses common methods and properties
    /// </summary>
    public abstract class EiStateBase : IEiStateBase
    {
        /// <summary>
        /// Cache of the workflow rows for the task; null means not loaded yet. It is filled on
        /// first use and never refreshed, so later changes to the configuration or to JtTask are
        /// not seen by this instance.
        /// </summary>
        private IEnumerable<MobileWorkflowCfgActionRow> _permittedWorkFlow;

        /// <summary>
        /// Constructs an instance of an eistate class.
        /// </summary>
        protected EiStateBase(WorkTask wt)
        {
            // Assigned before BuildUp so the task is already in place when injection runs.
            CurrentWorkTask = wt;
            Resolver.BuildUp(this);
        }

        protected IExecutionInstanceHandler ExecutionInstanceHandler { get; private set; }
        protected AppsDataContext Context { get; private set; }
        protected IWizardDialogService WizardDialogService { get; private set; }
        protected IDataHandler DataHandler { get; private set; }
        protected IUpdateHandler UpdateHandler { get; private set; }
        protected IUser User { get; private set; }
        protected IAppNavigationService NavigationService { get; private set; }
        protected IAppPermissions Permissions { get; private set; }

        public WorkTask CurrentWorkTask { get; private set; }
        /// <summary>
        /// Null when there is no work task, no execution instance, or no state on it.
        /// </summary>
        public JtExecutionInstanceStates? CurrentState => CurrentWorkTask?.JtExecutionInstance?.Objstate;
        public virtual IEnumerable<ExecutionInstanceTransition> SelectableTransitions => new List<ExecutionInstanceTransition>();
        /// <summary>
        /// The default returns SelectableTransitions unfiltered; WaitingAtLocation overrides it to
        /// drop transitions after async checks.
        /// </summary>
        public virtual async Task<IEnumerable<ExecutionInstanceTransition>> GetFilteredTransitions()
        {
            return await Task.FromResult(SelectableTransitions);
        }
        /// <summary>
        /// Changes the state of the current execution instance.
        /// </summary>
        /// <param name="newState">The new state of the current execution instance.</param>
        /// <param name="user">The logged in user.</param>
        public virtual bool ChangeState(ExecutionInstanceTransition newState, string user)
        {
            // The base state accepts no transition, so the caller gets false and the state is left
            // unchanged.
            return false;
        }

        protected async Task<bool> HasReturns()
        {
            return await DataHandler.WorkTaskHasReturnsAsync(CurrentWorkTask.TaskSeq);
        }

        protected async Task<bool> HasEFormAnswers()
        {
            // When the task has no execution instance sequence, 0 is passed in its place; the same
            // fallback is used by the timing, clocking and abort/reject checks.
            return await DataHandler.WorkTaskHasEFormAnswersAsync(CurrentWorkTask.ExecutionInstanceSeq ?? 0);
        }

        protected async Task<bool> HasExpenses()
        {
            return await DataHandler.WorkTaskHasExpensesAsync(CurrentWorkTask.TaskSeq);
        }

        protected async Task<bool> HasMaterials()
        {
            return await DataHandler.WorkTaskHasMaterialsAsync(CurrentWorkTask.TaskSeq);
        }

        protected async Task<bool> HasPictures()
        {
            return await DataHandler.WorkTaskHasPicturesAsync(CurrentWorkTask.TaskSeq);
        }

        protected async Task<bool> HasDocuments()
        {
            return await DataHandler.WorkTaskHasDocumentsAsync(CurrentWorkTask.TaskSeq);
        }

        protected async Task<bool> HasTimings()
        {
            return await DataHandler.WorkTaskHasTimingsAsync(CurrentWorkTask.TaskSeq, CurrentWorkTask.ExecutionInstanceSeq ?? 0);
        }

        protected async Task<bool> HasClockings()
        {
            return await DataHandler.WorkTaskHasClockingsAsync(CurrentWorkTask.TaskSeq, CurrentWorkTask.ExecutionInstanceSeq ?? 0);
        }

        protected async Task<bool> CanAbortReject()
        {
            return await DataHandler.CanAbortReject(CurrentWorkTask.TaskSeq, CurrentWorkTask.ExecutionInstanceSeq ?? 0);
        }

        [InjectionMethod]
        public void Initialize(IExecutionInstanceHandler executionInstanceHandler,
            IAppsDataContextProvider dbContext,
            IUser user,
            IWizardDialogService wizardDialogService,
            IDataHandler dataHandler,
            IUpdateHandler updateHandler,
            IAppNavigationService navigationService,
            IAppPermissions appPermissions)
        {
            ExecutionInstanceHandler = executionInstanceHandler;
            // Each state instance creates its own data context from the provider rather than
            // sharing one.
            Context = dbContext.CreateDataContext();
            WizardDialogService = wizardDialogService;
            DataHandler = dataHandler;
            UpdateHandler = updateHandler;
            User = user;
            NavigationService = navigationService;
            Permissions = appPermissions;
        }

        /// <summary>
        /// Return a list a all execution instance actions
        /// </summary>
        public virtual IEnumerable<ExecutionInstanceActionType> GetExecutionInstanceActions()
        {
            return new ExecutionInstanceActionType[] { };
        }

        public IEnumerable<ExecutionInstanceActionType> GetFilteredExecutionInstanceActions()
        {
            // Copied to a list so the removals below do not alter the collection returned by the
            // override; Remove does nothing if the action is absent.
            var actions = GetExecutionInstanceActions().ToList();

            // Each workflow key is paired with the action type exactly as written; changing a
            // pairing changes which menu action that setting hides.
            if (!IsWorkflowActionAllowed("NEW_TASK_ON_WO_ACTION"))
                actions.Remove(ExecutionInstanceActionType.NewWorkOrder);

            if (!IsWorkflowActionAllowed("NEW_WO_ON_WO_ACTION"))
                actions.Remove(ExecutionInstanceActionType.ADD_INDIVIDUAL);

            if (!IsWorkflowActionAllowed("NEW_WORK_ASSIGNMENT"))
                actions.Remove(ExecutionInstanceActionType.LABOR_TIME_FOR_WORK_TASK);

            return actions;
        }

        /// <summary>
        /// Action performed before ExecutionInstance state change
        /// </summary>
        public virtual Task<bool> BeforeStateChangeAsync(ExecutionInstanceTransitionOptions options)
        {
            // Default hook reports success without opening any dialog.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Action performed after ExecutionInstance state change
        /// </summary>
        public virtual Task<bool> AfterStateChangeAsync(IEiStateBase oldState, ExecutionInstanceTransitionOptions options)
        {
            return Task.FromResult(true);
        }

        protected bool IsWorkflowActionAllowed(string action)
        {
            var allowed = GetPermittedWorkflow();

            // With no workflow rows there is no restriction, so every action counts as allowed.
            if (!allowed.HasAny())
                return true;
            // A row must match the action name and be flagged as used in the application; the
            // mandatory flag is ignored here.
            return allowed.Any(i => i.Action == action && i.UsedInApplication == FndBoolean.True);
        }

        protected bool IsWorkflowActionMandatory(string action)
        {
            var allowed = GetPermittedWorkflow();

            // With no workflow rows nothing is mandatory, the opposite default from
            // IsWorkflowActionAllowed.
            if (!allowed.HasAny())
                return false;
            return allowed.Any(i => i.Action == action && i.UsedInApplication == FndBoolean.True && i.Mandatory == FndBoolean.True);
        }

        private IEnumerable<MobileWorkflowCfgActionRow> GetPermittedWorkflow()
        {
            // If GetAllowedTransitions returns null, nothing is cached and the lookup runs again
            // on the next call.
            return _permittedWorkFlow ?? (_permittedWorkFlow = WorkflowHelper.GetAllowedTransitions(Context, CurrentWorkTask.JtTask));
        }

        public async Task<bool> LimitMultipleActiveWAs()
        {
            // When multiple work assignments are allowed there is no limit, so the result is
            // false.
            if (IsWorkflowActionAllowed("MULTIPLE_WORK_ASSIGNMENTS"))
                return false;

            var key = CurrentWorkTask.ToKey();
            // Null when no workflow filter matches the task; it is then passed on as null.
            var config = WorkflowHelper.GetMatchingWorkflowConfigurationFilter(Context, CurrentWorkTask.JtTask)?.ConfigurationSeq;
            var wts = await DataHandler.GetAllWorkTasksMatchingWorkflowAsync(User.UserId, config);

            // True when any other work task of this user in the same workflow has an execution
            // instance in a state other than Cancelled. For example, if this task waits at a
            // location and another task is Workstarted, the result is true and WaitingAtLocation
            // removes StartWork; a Cancelled one does not count.
            return wts.Where(i => !i.ToKey().Equals(key) && i.HasExecutionInstance  && i.JtExecutionInstance.Objstate.HasValue).Any(x => x.JtExecutionInstance.Objstate != JtExecutionInstanceStates.Cancelled );
        }
    }
}
