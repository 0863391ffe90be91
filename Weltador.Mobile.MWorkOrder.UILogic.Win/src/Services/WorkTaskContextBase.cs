/*
 * Tracks the currently selected work task for the Windows UI and tells subscribers through
 * WorkTaskChanged when the selection, its details or its state change. SelectExecutionInstance and
 * SelectTask load data through the data handler, store a snapshot in _workTask, recompute
 * SelectableTransitions and only then raise the event. ClearSelection empties both the snapshot
 * and the transitions. ChangeStateAsync runs a transition through the execution-instance handler,
 * reloads the snapshot, applies return or completion follow-ups and raises a State event. Every
 * derived sequence property reads from that one snapshot, so each stays null until a selection
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Data;
using WelriVio.Framework;
using WelriVio.Framework.Parameters;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Services
{
    /// <summary>
    /// This class contains the logic that handles the notification to other views, when a new
    /// <see cref="WorkTask" /> has been selected.
    /// </summary>
    public class WorkTaskContextBase : IWorkTaskContext
    {
        #region Services

        private readonly IDataHandler _dataHandler;
        private readonly IUser _userInfo;
        private readonly IAppsDataContextProvider _db;
        private readonly ISyncController _syncController;
        private readonly ILogger _logger;
        private readonly IAppParameters _appParams;
        private readonly IExecutionInstanceHandler _executionInstanceHandler;
        private readonly IAppNavigationService _appNavigationService;

        // state
        private WorkTask _workTask;

        #endregion Services

        #region Event members

        /// <summary>
        /// Raised by OnWorkTaskChanged with ExecutionInstance for a selection or clear, Details for
        /// a refresh and State after a successful transition; handlers can read the new values from
        /// this context because the event is raised after the snapshot is stored.
        /// </summary>
        public event EventHandler<WorkTaskChangedEventArgs> WorkTaskChanged;

        #endregion

        #region Members

        /// <summary>
        /// Passed to TimeReportHelper when time data is written after a status change.
        /// </summary>
        protected IAppPermissions Permissions { get; private set; }

        #region IWorkTaskContext implementation

        /// <summary>
        /// Gets a work task. Note: This is a snapshot of the data at the moment of selection. Reselction is required to get a fresh copy.
        /// </summary>
        public WorkTask WorkTask => _workTask;

        /// <summary>
        /// Null when nothing is selected or when the snapshot has no execution instance, which is
        /// the case for pool tasks built by SelectTask.
        /// </summary>
        public long? ExecutionInstanceSeq => this.WorkTask?.JtExecutionInstance?.ExecutionInstanceSeq;

        public long? TaskSeq => this.WorkTask?.JtTask?.TaskSeq;

        public long? MobileWorkOrderSeq => this.WorkTask?.MobileWorkOrder?.MobileWorkOrderSeq;

        public long? WoNo => this.WorkTask?.MobileWorkOrder?.WoNo;

        /// <summary>
        /// Assigned only in SelectExecutionInstance, so ClearSelection and SelectTask leave the
        /// previous value in place.
        /// </summary>
        public bool IsWorkAssignmentEditable { get; private set; } = false;

        /// <summary>
        /// Starts empty so callers can enumerate before any selection. UpdateSelectableTransitions
        /// and ClearSelection replace it.
        /// </summary>
        public IEnumerable<ExecutionInstanceTransition> SelectableTransitions { get; private set; } = new ExecutionInstanceTransition[0];

        #endregion

        #endregion

        public WorkTaskContextBase(
            IAppsDataContextProvider db,
            IDataHandler dataHandler,
            IUser userInfo,
            IAppPermissions permissions,
            ISyncController syncController,
            ILogger logger,
            IAppParameters appParams,
            IExecutionInstanceHandler executionInstanceHandler,
            IAppNavigationService appNavigationService)
        {
            _db = db;
            _dataHandler = dataHandler;
            _userInfo = userInfo;
            _syncController = syncController;
            Permissions = permissions;
            _logger = logger;
            _appParams = appParams;
            _executionInstanceHandler = executionInstanceHandler;
            _appNavigationService = appNavigationService;
        }

        /// <summary>
        /// The match against the current selection uses only the mobile work order sequence.
        /// </summary>
        public async Task<bool> SelectExecutionInstance(long? executionInstanceSeq, long taskSeq, long mobileWorkOrderSeq)
        {
            // If the same order is already selected, the event is raised again without reloading.
            // The snapshot therefore stays as it was: with 42 selected, a call for 42 fetches
            // nothing.
            if (this.MobileWorkOrderSeq != null && this.MobileWorkOrderSeq == mobileWorkOrderSeq)
            {
                this.OnWorkTaskChanged(
                    new WorkTaskChangedEventArgs(
                        ExecutionInstanceChangeType.ExecutionInstance,
                        this.ExecutionInstanceSeq,
                        this.TaskSeq,
                        this.MobileWorkOrderSeq,
                        this.WoNo));
                return true;
            }

            WorkTask workTask = await _dataHandler.GetWorkTaskDetailsAsync(mobileWorkOrderSeq);
            // Returns false without changing the current selection or raising the event when the
            // order is missing or has no execution instance.
            if (workTask == null || !workTask.HasExecutionInstance) return false;

            // Computed before _workTask is replaced, so a failing workflow lookup leaves the old
            // selection intact.
            IsWorkAssignmentEditable = await _dataHandler.IsActionAllowedByWorkflow(workTask, WorkFlowAction.EDIT_WORK_ASSIGNMENT);
            _workTask = workTask;
            // Transitions must be recomputed before the event so that listeners reading
            // SelectableTransitions see values for the new task.
            await this.UpdateSelectableTransitions();
            this.OnWorkTaskChanged(
                new WorkTaskChangedEventArgs(
                    ExecutionInstanceChangeType.ExecutionInstance,
                    this.ExecutionInstanceSeq,
                    this.TaskSeq,
                    this.MobileWorkOrderSeq,
                    this.WoNo));
            return true;
        }

        #region Selection and transitions

        public void ClearSelection()
        {
            // Transitions are reset together with the snapshot, and the event carries null
            // sequences because every derived property now reads null.
            this._workTask = null;
            this.SelectableTransitions = new List<ExecutionInstanceTransition>();

            this.OnWorkTaskChanged(
                new WorkTaskChangedEventArgs(
                    ExecutionInstanceChangeType.ExecutionInstance,
                    this.ExecutionInstanceSeq,
                    this.TaskSeq,
                    this.MobileWorkOrderSeq,
                    this.WoNo));
        }

        public async Task NotifyExecutionInstanceDetailsChanged()
        {
            // Requires a current selection: with none, MobileWorkOrderSeq is null and .Value
            // throws. A null result from the lookup clears the snapshot and, through
            // UpdateSelectableTransitions, the transitions.
            WorkTask workTask = await _dataHandler.GetWorkTaskDetailsAsync(this.MobileWorkOrderSeq.Value);

            _workTask = workTask;
            await this.UpdateSelectableTransitions();

            // Raised as Details rather than ExecutionInstance, so listeners can tell a details
            // refresh from a new selection.
            this.OnWorkTaskChanged(
                new WorkTaskChangedEventArgs(
                    ExecutionInstanceChangeType.Details,
                    this.ExecutionInstanceSeq,
                    this.TaskSeq,
                    this.MobileWorkOrderSeq,
                    this.WoNo));
        }

        /// <summary>
        /// Queries the database for selectable transitions and "activates" them.
        /// </summary>
        protected async Task UpdateSelectableTransitions()
        {
            if (this.WorkTask != null)
            {
                // A non-null row means the order still has an originating pool-keep order for the
                // same work order number and task.
                MobileWorkOrderRow originatingPool =
                    await _dataHandler.GetOriginatingPoolKeepMobileWorkOrder(this.WorkTask.MobileWorkOrder.WoNo, this.WorkTask.TaskSeq);

                // Pool tasks, and tasks that came from a pool-keep order, pass the whole work task
                // to the handler. Other tasks pass only the mobile work order sequence.
                if (this.WorkTask.IsPool || originatingPool != null)
                {
                    this.SelectableTransitions =
                        await _executionInstanceHandler.GetSelectableTransitionsAsync(this.WorkTask);
                }
                else
                {
                    this.SelectableTransitions =
                        await _executionInstanceHandler.GetSelectableTransitionsAsync(this.MobileWorkOrderSeq);
                }
            }
            else
            {
                // make sure all future access to this happens over safe state
                this.SelectableTransitions = new List<ExecutionInstanceTransition>();
            }
        }

        public async Task<bool> ChangeStateAsync(ExecutionInstanceTransition transition)
        {
            // Wraps the transition in an options object with only Transition set.
            return await this.ChangeStateAsync(new ExecutionInstanceTransitionOptions { Transition = transition });
        }

        private async Task<bool> ChangeStateAsync(ExecutionInstanceTransitionOptions options)
        {
            // The pool preparation replaces the snapshot before the transition is tried. If the
            // transition then fails, the prepared task stays selected and the method returns false
            // without raising an event.
            WorkTask workTask =
                await _executionInstanceHandler.PreparePoolTask(options.Transition, this._workTask);
            _workTask = workTask;

            if (this.WorkTask.HasExecutionInstance)
            {
                if (await _executionInstanceHandler.TransitionWorkTaskAsync(
                    this.WorkTask,
                    options,
                    isAutoTimeRecord: await _dataHandler.IsActionAllowedByWorkflow(this.WorkTask, WorkFlowAction.AUTO_TIME_RECORDS)))
                {
                    // Update the work task
                    workTask = await _dataHandler.GetWorkTaskDetailsAsync(this.WorkTask.MobileWorkOrder.MobileWorkOrderSeq);
                    // The details are reloaded after the transition, so the later workflow checks
                    // and the State event use the post-transition data.
                    _workTask = workTask;
                    await this.UpdateSelectableTransitions();

                    if (options.Transition == ExecutionInstanceTransition.Return)
                    {
                        if (!await _dataHandler.IsActionAllowedByWorkflow(_workTask, WorkFlowAction.KEEP_WA_AFTER_COMPLETION))
                        {
                            /* For the WO that was 'not in stock' and the user has not chosen to negotiate the Work order  
                             * back to the original team, in this case when user clicks return Act nav returns to dashboard,  
                             * but the work assignment should be moved back to the pool automatically
                            */
                            await _executionInstanceHandler.ChangeMobileWorkOrderOnReturn(_workTask, true, false, false);
                        }

                        // IsReturned is read from the reloaded snapshot, which the return handler
                        // above may have changed.
                        if (_workTask.IsReturned)
                        {
                            this._appNavigationService.NavigateToExecutionInstanceList();
                        }
                    }
                    else if (options.Transition == ExecutionInstanceTransition.Complete)
                    {
                        // Navigation happens only when NEW_WORK_ASSIGNMENT is not allowed, whether
                        // or not the task is returned.
                        var isNewWA = await _dataHandler.IsActionAllowedByWorkflow(_workTask, "NEW_WORK_ASSIGNMENT");
                        //After completing the WA user should get navigated back to WA list view, unless 'NEW_WORK_ASSIGNMENT' is allowed
                        if (!isNewWA || _workTask.IsReturned && !isNewWA)
                        {
                            this._appNavigationService.NavigateToExecutionInstanceList();
                        }
                    }

                    // Raised after any navigation, and it carries the execution instance sequence
                    // read directly from the snapshot.
                    this.OnWorkTaskChanged(
                        new WorkTaskChangedEventArgs(
                            ExecutionInstanceChangeType.State,
                            this.WorkTask.JtExecutionInstance.ExecutionInstanceSeq,
                            this.TaskSeq,
                            this.MobileWorkOrderSeq,
                            this.WoNo));

                    return true;
                }
            }

            return false;
        }

        protected virtual void OnWorkTaskChanged(WorkTaskChangedEventArgs args)
        {
            // The null-conditional call lets this run with no subscribers. Handlers run
            // synchronously on the caller's thread before the calling method continues.
            this.WorkTaskChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Add tme report after changing ei status.
        /// </summary>
        private async Task UpdateEICompleteTimeReport()
        {
            // Loads a fresh copy rather than reusing the snapshot, and tracks it in a new data
            // context so that SubmitChanges writes the finish time.
            var workTask = await _dataHandler.GetWorkTaskDetailsAsync(MobileWorkOrderSeq.Value);
            var db = this._db.CreateDataContext();
            if (workTask.ActiveWorkOrder != null)
            {
                // Attaching makes the context track later changes to the active work order,
                // including RealFDate.
                db.ActiveWorkOrders.Attach(workTask.ActiveWorkOrder);
            }
            workTask.ActiveWorkOrder.RealFDate = DateTime.Now;

            // The workflow check uses the stored snapshot, while the time data is written for the
            // freshly loaded copy and recorded as a Return transition.
            if (await _dataHandler.IsActionAllowedByWorkflow(this._workTask, WorkFlowAction.AUTO_TIME_RECORDS))
            {
                TimeReportHelper.UpdateTimeData(db, workTask, ExecutionInstanceTransition.Return, this.Permissions, this._userInfo);
            }

            db.SubmitChanges();

            // A sync is requested only after the local changes have been submitted.
            this._syncController.RequestSync();
        }

        public async Task<Boolean> SelectTask(long mobileWorkOrderSeq, long taskSeq)
        {
            // The selection is cleared first, so a failed lookup leaves nothing selected, yet no
            // event is raised on that path.
            _workTask = null;

            var task = await _dataHandler.GetTaskDataDetailAsync(mobileWorkOrderSeq, taskSeq);
            if (task == null) return false;

            // Only pool assignments get a work task, built without an execution instance. For
            // other types the selection stays null, yet the method still returns true and raises
            // the event with null sequence numbers.
            if (task.MobileWorkOrder.AssignmentType == MobileAssignmentType.Pool ||
                task.MobileWorkOrder.AssignmentType == MobileAssignmentType.PoolKeep)
            {
                _workTask = new WorkTask(task.MobileWorkOrder, task.ActiveWorkOrder, task.JtTask, null, task.Priority, this._userInfo.UserId);
            }

            // With a null snapshot this sets an empty transition list. Pool tasks get their
            // transitions through the work task overload.
            await this.UpdateSelectableTransitions();
            this.OnWorkTaskChanged(
                new WorkTaskChangedEventArgs(
                    ExecutionInstanceChangeType.ExecutionInstance,
                    this.ExecutionInstanceSeq,
                    this.TaskSeq,
                    this.MobileWorkOrderSeq,
                    this.WoNo));
            return true;
        }

        protected virtual async Task ReloadWorkTask(long taskSeq, long executionInstanceSeq, long mobileWorkOrderSeq)
        {
            // The boolean result is discarded. Because of the same-order check in
            // SelectExecutionInstance, reloading the currently selected order only raises the
            // event again.
            await this.SelectExecutionInstance(executionInstanceSeq, taskSeq, mobileWorkOrderSeq);
        }

        #endregion
    }
}
