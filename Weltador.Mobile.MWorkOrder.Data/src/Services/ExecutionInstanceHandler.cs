/*
 * Drives mobile work-order execution instances through their state transitions, and creates,
 * clones or removes the work-order rows that tie the current user to a task. Public methods load a
 * WorkTask through GetWorkTask or GetTaskData inside WithDataContextAsync. They then pass it to
 * TransitionWorkTaskAsync, which reloads it in TransitionExecutionInstance, sets a handler method,
 * asks the state object to change and submits. Pool tasks are accepted by first creating a fresh
 * execution instance and an assigned order row, after which the reloaded task is transitioned like
 * any other. Most writes end with SubmitChanges, a sync request and, where rows are collected, a
 * data-changed event published off the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using WelriVio.Utility;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Data;
using Prism.Events;
using DataChangedEvent = WelriVio.AppData.DataChangedEvent;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    /// <summary>
    /// Inherits WithDataContextAsync from DataAccessor. Every method here uses it to run a delegate
    /// against an AppsDataContext and get back the delegate's result, passing the calling method's
    /// name as the second argument.
    /// </summary>
    public class ExecutionInstanceHandler : DataAccessor<AppsDataContext>,
                                            IExecutionInstanceHandler
    {
        /// <summary>
        /// Kept alongside the base class so FireDataChangeEvent can read the meta model needed to
        /// build DataChangedEventArgs.
        /// </summary>
        readonly IAppsDataContextProvider _db;
        readonly ILogger _logger;
        /// <summary>
        /// Asked for a sync after writes, including transition attempts in which the state did not
        /// change.
        /// </summary>
        readonly ISyncController _syncController;
        readonly IPerfLogger _perfLogger;
        readonly IAppPermissions _permissions;
        readonly IUser _userInfo;
        readonly IUserLocationUpdater _userLocationUpdater;
        /// <summary>
        /// When null, FireDataChangeEvent publishes nothing.
        /// </summary>
        readonly IEventAggregator _eventAggregator;
        readonly IUpdateHandler _updateHandler;
        /// <summary>
        /// Sets the priority category on each priority row loaded by GetWorkTask and GetTaskData,
        /// mapped from the priority id.
        /// </summary>
        readonly IPriorities _priorities;

        /// <summary>
        /// db, logger and perfLogger also go to the DataAccessor base, which supplies the
        /// data-context helper used throughout.
        /// </summary>
        public ExecutionInstanceHandler(IAppsDataContextProvider db,
                                        ILogger logger,
                                        IPerfLogger perfLogger,
                                        ISyncController syncController,
                                        IAppPermissions permissions,
                                        IUser userInfo,
                                        IUserLocationUpdater userLocationUpdater,
                                        IEventAggregator eventAggregator,
                                        IUpdateHandler updateHandler,
                                        IPriorities priorities)
            : base(db, logger, perfLogger)
        {
            _db = db;
            _logger = logger;
            _perfLogger = perfLogger;
            _syncController = syncController;
            _permissions = permissions;
            _userInfo = userInfo;
            _userLocationUpdater = userLocationUpdater;
            _updateHandler = updateHandler;
            _eventAggregator = eventAggregator;
            _priorities = priorities;
        }

        /// <summary>
        /// With no sequence the task stays null and the WorkTask overload returns an empty set, so
        /// callers never receive null.
        /// </summary>
        public async Task<IEnumerable<ExecutionInstanceTransition>> GetSelectableTransitionsAsync(long? mobileWorkOrderSeq)
        {
            WorkTask wt = null;
            if (mobileWorkOrderSeq.HasValue)
            {
                await WithDataContextAsync(
                    ctx =>
                        {
                            wt = GetWorkTask(ctx,
                                             mobileWorkOrderSeq.Value,
                                             _userInfo.UserId);
                        },
                    "GetSelectableTransitionsAsync");
            }
            return await GetSelectableTransitionsAsync(wt);
        }

        public async Task<IEnumerable<ExecutionInstanceTransition>> GetSelectableTransitionsAsync(WorkTask wt)
        {
            // A null task yields an empty array rather than null; otherwise the choice of
            // transitions is left to ExecutionInstanceHelper.
            if (wt == null)
            {
                return new ExecutionInstanceTransition[0];
            }
            return await ExecutionInstanceHelper.GetSelectableTransitions(wt);
        }

        /// <summary>
        /// Resolves a key either to a full task or to a task without an execution instance. A key
        /// carrying an ExecutionInstanceSeq is looked up by MobileWorkOrderSeq alone, and its
        /// TaskSeq is not used on that path.
        /// </summary>
        public async Task<WorkTask> GetWorkTaskByKey(WorkTaskKey wtKey)
        {
            return await WithDataContextAsync(ctx =>
            {
                if (wtKey.ExecutionInstanceSeq != null)
                {
                    return GetWorkTask(ctx,
                                       wtKey.MobileWorkOrderSeq,
                                       _userInfo.UserId);
                }

                // Without an instance, the task and order rows are read separately by TaskSeq and
                // MobileWorkOrderSeq.
                var data = GetTaskData(ctx,
                                   wtKey.MobileWorkOrderSeq,
                                   wtKey.TaskSeq,
                                   _userInfo.UserId);

                if (data == null)
                {
                    return null;
                }

                // An order of any assignment type other than Pool or PoolKeep returns null here,
                // even when the task and order rows exist.
                if (data.MobileWorkOrder.AssignmentType != MobileAssignmentType.Pool
                    && data.MobileWorkOrder.AssignmentType != MobileAssignmentType.PoolKeep)
                {
                    return null;
                }

                // The execution instance is passed as null, so this WorkTask carries only order,
                // task and priority data until PreparePoolTask creates an instance.
                return new WorkTask(data.MobileWorkOrder,
                                    data.ActiveWorkOrder,
                                    data.JtTask,
                                    null, //jt exec

                                    data.Priority,
                                    _userInfo.UserId);


            },  "GetWorkTaskByKey");
        }

        /// <summary>
        /// Loads the task through the context and adds two derived values. The priority gets its
        /// category from IPriorities. HasVisitChain is true when more than one execution instance
        /// shares this instance's ResourceActivitySeq: three instances with the same
        /// ResourceActivitySeq give a count of 3 and true, while a lone instance gives false. A
        /// null result is returned unchanged.
        /// </summary>
        WorkTask GetWorkTask(AppsDataContext ctx, long mobileWorkOrderSeq, string userId)
        {
            var res = ctx.GetWorkTask(mobileWorkOrderSeq,
                                      userId);

            if (res != null)
            {
                if (res.Priority != null)
                {
                    res.Priority.PriorityCategory = _priorities.MapCategory(res.Priority.PriorityId);
                }
                res.HasVisitChain = ctx.JtExecutionInstances.Count(x => x.ResourceActivitySeq == res.JtExecutionInstance.ResourceActivitySeq) > 1;
            }

            return res;
        }

        /// <summary>
        /// Builds the parts of a WorkTask for a task that has no execution instance yet. It returns
        /// null when the task or the order is missing, when the order is rejected, or when
        /// KeepReturn is set to anything but Keep; a null KeepReturn passes.
        /// </summary>
        TaskData GetTaskData(AppsDataContext ctx, long mobileWorkOrderSeq, long taskSeq, string userId)
        {
            var th = ctx.JtTasks
                        .Where(i => i.TaskSeq == taskSeq)
                        .FirstOrDefault();
            if (th == null)
                return null;

            var mman = ctx.MobileWorkOrders
                          .FirstOrDefault(i => i.MobileWorkOrderSeq == mobileWorkOrderSeq);

            if (mman == null)
                return null;

            if ((mman.KeepReturn != null && mman.KeepReturn != MobileKeepReturn.Keep) ||
                mman.Rejected == FndBoolean.True)
            {
                return null;
            }

            // SingleOrDefault throws if more than one priority row has this id; no match leaves
            // Priority null.
            var priority = ctx.MaintenancePriorities.SingleOrDefault(i => i.PriorityId == th.PriorityId);

            if (priority != null)
            {
                priority.PriorityCategory = _priorities.MapCategory(priority.PriorityId);
            }

            return new TaskData
                   {
                       JtTask = th,
                       MobileWorkOrder = mman,
                       ActiveWorkOrder = ctx.ActiveWorkOrders.FirstOrDefault(i => i.WoNo == th.WoNo),
                       UserId = userId,


                       Priority = priority
                   };
        }

        /// <summary>
        /// Loads the current task and delegates to the WorkTask overload; an unknown sequence gives
        /// a null task and so false.
        /// </summary>
        public async Task<bool> TransitionWorkTaskAsync(long mobileWorkOrderSeq, ExecutionInstanceTransitionOptions options, bool isAutoTransition = false, bool isAutoTimeRecord = false, DateTime? restoreAssignmentStarted = null, DateTime? restoreWorkStarted = null, DateTime? restoreAssignmentFinished = null, DateTime? restoreWorkFinished = null)
        {
            var workTask = await WithDataContextAsync(ctx =>
            {
               return  GetWorkTask(ctx,
                   mobileWorkOrderSeq,
                   _userInfo.UserId);

            },"TransitionWorkTaskAsync");
            return await TransitionWorkTaskAsync(workTask, options, isAutoTransition,
                isAutoTimeRecord, restoreAssignmentStarted, restoreWorkStarted, restoreAssignmentFinished, restoreWorkFinished);
        }

        /// <summary>
        /// Runs one transition with optional hooks. With RaiseTransitionEvents set, the current
        /// state's BeforeStateChangeAsync can veto the change and AfterStateChangeAsync supplies
        /// the result. Without it the method returns false even when the state did change, so
        /// callers such as ProgressEiState reload the task to see the outcome.
        /// </summary>
        public async Task<bool> TransitionWorkTaskAsync(WorkTask workTask, ExecutionInstanceTransitionOptions options, bool isAutoTransition = false, bool isAutoTimeRecord = false, DateTime? restoreAssignmentStarted = null, DateTime? restoreWorkStarted = null, DateTime? restoreAssignmentFinished = null, DateTime? restoreWorkFinished = null)
        {
            if (workTask == null)
            {
                return false;
            }
            // Kept so AfterStateChangeAsync can be told the starting state, because workTask is
            // replaced inside the context delegate.
            var oldState = workTask.ExecutionInstanceState;

            // With events off, the before-hook is not called at all.
            if (!options.RaiseTransitionEvents ||
                await workTask.ExecutionInstanceState.BeforeStateChangeAsync(options))
            {
                // Time records are written only for manual transitions: isAutoTimeRecord is
                // ignored whenever isAutoTransition is true.
                var isAutoTimeRecords = !isAutoTransition && isAutoTimeRecord;
                var stateChanged = await WithDataContextAsync(ctx =>
                {
                    // The helper reloads the task by its sequence rather than using the object
                    // passed in, so the comparison below sets the caller's state against the
                    // stored result.
                    var transitionResult = TransitionExecutionInstance(ctx, _userInfo, _permissions, options, workTask.MobileWorkOrderSeq,
                                                                       isAutoTimeRecords, isAutoTransition,restoreAssignmentStarted,restoreWorkStarted,restoreAssignmentFinished,restoreWorkFinished);


                    // Saves the location with a localised text naming the task, the work order and
                    // the transition, whether or not the state change succeeded.
                    if (_userInfo.GpsTrackingEnabled)
                    {
                        var gpsInfoText = string.Format(Resources.GpsCaptureInfo2,
                                                        workTask.TaskSeqDisplay,
                                                        workTask.ActiveWorkOrder.WoNoDisplay,
                                                        options.Transition.ToLocalisedString(workTask.JtExecutionInstance?.Objstate));
                        _userLocationUpdater.SaveCurrentLocation(gpsInfoText);
                    }

                    // Requested before the outcome is checked, so a refused transition still
                    // triggers a sync.
                    _syncController.RequestSync();

                    // A state that differs from the one passed in counts as a successful change.
                    // An unchanged state means ChangeState refused, and only an info message was
                    // logged.
                    if (transitionResult.ExecutionInstanceState != workTask.ExecutionInstanceState)
                    {
                        // Reassigning the captured variable means AfterStateChangeAsync below is
                        // called on the new state object.
                        workTask = transitionResult;
                        // Accepting an instance marked FollowOn also accepts every other instance
                        // of the same resource activity that is still Assigned, using the same
                        // options and time-record setting.
                        if (workTask.JtExecutionInstance.FollowOn == FndBoolean.True &&
                            options.Transition == ExecutionInstanceTransition.Accept)
                        {
                            AcceptWorkAssignmentsInChain(ctx,
                                                         workTask.JtExecutionInstance.ResourceActivitySeq.Value,
                                                         options,
                                                         isAutoTimeRecords);
                        }

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }, "TransitionWorkTaskAsync");

                // The after-hook runs only when events are enabled and the state actually changed;
                // its answer becomes the return value.
                if (options.RaiseTransitionEvents && stateChanged)
                {
                    return await workTask.ExecutionInstanceState.AfterStateChangeAsync(oldState,
                                                                                       options);
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the chain's instances by ResourceActivitySeq and Assigned state, then
        /// transitions each one through its own work order. Each is passed as a non-automatic
        /// transition, so log data is written unless the task is to plan, and no timestamps are
        /// restored.
        /// </summary>
        void AcceptWorkAssignmentsInChain(AppsDataContext ctx, double resourceActivitySeq, ExecutionInstanceTransitionOptions options, bool isAutoTimeRecords)
        {
            var assignmentsToTransition = ctx.JtExecutionInstances.
                                              Where(x => x.ResourceActivitySeq == resourceActivitySeq &&
                                                         x.Objstate == JtExecutionInstanceStates.Assigned).
                                              ToArray();

            for (var i = 0; i < assignmentsToTransition.Length; i++)
            {
                var assignment = assignmentsToTransition[i];
                // Single requires exactly one order row per task and instance pair and throws
                // otherwise; the sequence it yields is what TransitionExecutionInstance reloads
                // by.
                var assignmentSeq = ctx.MobileWorkOrders.Single(x => x.TaskSeq == assignment.TaskSeq &&
                                                                     x.ExecutionInstanceSeq == assignment.ExecutionInstanceSeq).
                                                         MobileWorkOrderSeq;
                TransitionExecutionInstance(ctx,
                                            _userInfo,
                                            _permissions,
                                            options,
                                            assignmentSeq,
                                            isAutoTimeRecords,
                                            false);
            }
        }

       /// <summary>
       /// Reloads the task, attaches the rows the transition will modify, writes log and time data,
       /// then asks the state to change. On success it restores any saved timestamps that match the
       /// new state, stores reject or incomplete reasons and submits; on refusal it only logs. The
       /// reloaded task is returned in both cases so the caller can compare states.
       /// </summary>
       WorkTask TransitionExecutionInstance(AppsDataContext ctx,
                                                   IUser userInfo,
                                                   IAppPermissions permissions,
                                                   ExecutionInstanceTransitionOptions options,
                                                   long mobileWoSeq,
                                                   bool isAutoTimeRecords,
                                                   bool isAutoTransition,
                DateTime? restoreAssignmentStarted = null,
            DateTime? restoreWorkStarted = null,
            DateTime? restoreAssignmentFinished = null,
            DateTime? restoreWorkFinished = null)
        {
            var workTask = GetWorkTask(ctx, mobileWoSeq, _userInfo.UserId);

            // The instance row is attached for every transition except a Return on a task that is
            // not to plan. A to-plan Return gets the Cancel__ handler method below, so its
            // instance row is attached too.
            if (options.Transition != ExecutionInstanceTransition.Return || workTask.IsToPlan)
            {
                ctx.JtExecutionInstances.Attach(workTask.JtExecutionInstance);
            }
            // Hold, release and return transitions also attach the order row so that changes to it
            // are tracked.
            if (options.Transition == ExecutionInstanceTransition.OnHold ||
                options.Transition == ExecutionInstanceTransition.OffHold ||
                options.Transition == ExecutionInstanceTransition.Return)
            {
                ctx.MobileWorkOrders.Attach(workTask.MobileWorkOrder);
            }

            // Log data is skipped for to-plan tasks and for automatic steps such as those issued
            // by ProgressEiState.
            if (!workTask.IsToPlan && !isAutoTransition)
            {
                ExecutionInstanceHelper.CreateLogData(ctx, workTask.JtExecutionInstance, options, userInfo);
            }

            // Time data is recorded before the state change, from the requested transition rather
            // than its outcome.
            if (isAutoTimeRecords)
            {
                TimeReportHelper.UpdateTimeData(ctx,
                                                workTask,
                                                options.Transition,
                                                permissions,
                                                userInfo);
            }

            // ApplyStatusChange sets HandlerMethod before calling ChangeState, so the row carries
            // the handler method even when the change is refused.
            if (ApplyStatusChange(workTask,
                                  options,
                                  userInfo.UserId))
            {

                // Restored times apply only to the state actually reached: Workstarted takes the
                // saved start times and Completed takes the saved finish times. For example,
                // ProgressEiState going from Assigned to Completed passes all four times on every
                // step. The Accept step sets none of them, StartWork sets the two starts and
                // Complete sets the two finishes.
                if (workTask.JtExecutionInstance.Objstate != null)
                {
                    switch (workTask.JtExecutionInstance.Objstate)
                    {
                        case JtExecutionInstanceStates.Workstarted:
                            if (restoreWorkStarted.HasValue)
                            {
                                workTask.JtExecutionInstance.WorkStart = restoreWorkStarted;
                            }
                            if (restoreAssignmentStarted.HasValue)
                            {
                                workTask.JtExecutionInstance.AssignmentStart = restoreAssignmentStarted;
                            }
                            break;
                        case JtExecutionInstanceStates.Completed:
                            if (restoreWorkFinished.HasValue)
                            {
                                workTask.JtExecutionInstance.WorkFinish = restoreWorkFinished;
                            }
                            if (restoreAssignmentFinished.HasValue)
                            {
                                workTask.JtExecutionInstance.AssignmentFinish = restoreAssignmentFinished;         
                            }
                            break;
                    }
                }

                // Reject fills CancelCause and CancelCommnet from the options' reason code and
                // description; Incomplete fills IncompletionCause and IncompletionCommnet the same
                // way.
                if (options.Transition == ExecutionInstanceTransition.Reject
                        && workTask != null
                        && workTask.ExecutionInstanceState != null)
                {
                    workTask.ExecutionInstanceState.CurrentWorkTask.JtExecutionInstance.CancelCause = string.Empty;
                    workTask.ExecutionInstanceState.CurrentWorkTask.JtExecutionInstance.CancelCommnet = string.Empty;
                    workTask.ExecutionInstanceState.CurrentWorkTask.JtExecutionInstance.CancelCause = options.ReasonCode;
                    workTask.ExecutionInstanceState.CurrentWorkTask.JtExecutionInstance.CancelCommnet = options.ReasonDescription;
                }
                else
                    if (options.Transition == ExecutionInstanceTransition.Incomplete
                        && workTask != null
                        && workTask.ExecutionInstanceState != null)
                {
                    workTask.ExecutionInstanceState.CurrentWorkTask.JtExecutionInstance.IncompletionCause = string.Empty;
                    workTask.ExecutionInstanceState.CurrentWorkTask.JtExecutionInstance.IncompletionCause = options.ReasonCode;
                    workTask.ExecutionInstanceState.CurrentWorkTask.JtExecutionInstance.IncompletionCommnet = options.ReasonDescription;
                }

                // Submits the changes tracked for this step in one call.
                ctx.SubmitChanges(true);
            }
            else
            {
                // Logged as information, naming the current state and the refused transition.
                var message = string.Format(Resources.StateChangeInvalid,
                                            workTask.JtExecutionInstance.Objstate,
                                            options.Transition);
                _logger.Log(message, MessageType.Info);
            }
            return workTask;
        }

        /// <summary>
        /// Records the handler method for the transition on the instance row, then lets the state
        /// object decide; its bool tells whether the change was allowed.
        /// </summary>
        bool ApplyStatusChange(WorkTask wt,
                               ExecutionInstanceTransitionOptions options,
                               string userId)
        {
            wt.JtExecutionInstance.HandlerMethod = HandlerMethodForExecutionInstanceTransition(wt,
                                                                                               options.Transition);
            return wt.ExecutionInstanceState.ChangeState(options.Transition,
                                                         userId);
        }

        /// <summary>
        /// Maps a transition to the handler-method string stored on the instance. A Return on a
        /// to-plan task uses Cancel__, which Cancel, Abort and Reject share. Transitions not
        /// listed, such as OnHold, OffHold or a Return on a task not to plan, give null.
        /// </summary>
        string HandlerMethodForExecutionInstanceTransition(WorkTask wt, ExecutionInstanceTransition transition)
        {
            if (transition == ExecutionInstanceTransition.Return &&
                wt.IsToPlan)
            {
                return "Cancel__";
            }

            switch (transition)
            {
                case ExecutionInstanceTransition.Accept:
                    return "Accept__";
                case ExecutionInstanceTransition.Arrived:
                    return "Arrived__";
                case ExecutionInstanceTransition.Travel:
                    return "Travel__";
                case ExecutionInstanceTransition.Pending:
                    return "Pending__";
                case ExecutionInstanceTransition.StartWork:
                    return "Start_Work__";
                case ExecutionInstanceTransition.Cancel:
                case ExecutionInstanceTransition.Abort:
                case ExecutionInstanceTransition.Reject:
                    return "Cancel__";
                case ExecutionInstanceTransition.Complete:
                    return "Complete__";
                case ExecutionInstanceTransition.Incomplete:
                    return "Incomplete__";
            }

            return null;
        }

        /// <summary>
        /// Loads the task and returns its actions; the WorkTask overload it calls runs
        /// synchronously despite its name.
        /// </summary>
        public async Task<IEnumerable<ExecutionInstanceActionType>> GetExecutionInstanceActionsAsync(long mobileWorkOrderSeq)
        {
            var workTask = await WithDataContextAsync(ctx =>
            {
                return GetWorkTask(ctx,
                                   mobileWorkOrderSeq,
                                   _userInfo.UserId);
            }, "GetExecutionInstanceActionsAsync");

            return GetExecutionInstanceActionsAsync(workTask);
        }

        /// <summary>
        /// An empty array stands in for a null task, so callers can enumerate the result directly.
        /// </summary>
        public IEnumerable<ExecutionInstanceActionType> GetExecutionInstanceActionsAsync(WorkTask workTask)
        {
            if (workTask != null)
            {
                return ExecutionInstanceHelper.GetWorkTaskActions(workTask);
            }

            IEnumerable<ExecutionInstanceActionType> executionInstanceActionTypes = new ExecutionInstanceActionType[0];
            return executionInstanceActionTypes;
        }


        public async Task<bool> HasWorkflowConfiguration(JtTaskRow jtTask)
        {
            // True when WorkflowHelper finds a workflow configuration filter matching the task.
            return await WithDataContextAsync(ctx => WorkflowHelper.GetMatchingWorkflowConfigurationFilter(ctx, jtTask) != null, "HasWorkflowConfiguration");
        }

        /// <summary>
        /// Only Accept on a pool task changes anything. It creates a new execution instance and an
        /// assigned order, then reloads the task by the new key. Because that key carries an
        /// ExecutionInstanceSeq, GetWorkTaskByKey loads it as a full task. Every other case returns
        /// the given task untouched.
        /// </summary>
        public async Task<WorkTask> PreparePoolTask(ExecutionInstanceTransition transition,
                                                    WorkTask workTask)
        {
            if (workTask.IsPool)
            {
                switch (transition)
                {
                    case ExecutionInstanceTransition.Accept:
                        var newKey = await CreateNewExecutionInstanceForPoolTask(workTask.MobileWorkOrder,
                                                                                 workTask.JtTask);
                        return await GetWorkTaskByKey(new WorkTaskKey(workTask.WoNo,
                                                                      newKey.MobileWorkOrderSeq,
                                                                      newKey.TaskSeq,
                                                                      newKey.ExecutionInstanceSeq));
                }
            }
            return workTask;
        }

        /// <summary>
        /// Fills AllocatedStart and AllocatedFinish from the task plan, reading Duration in hours.
        /// PlannedStart 08:00 with Duration 2.5 gives 08:00 to 10:30. Duration alone starts now;
        /// with neither PlannedStart nor Duration the span runs from now to an hour from now.
        /// PlannedStart alone gives that start plus one hour, and PlannedStart with PlannedFinish
        /// but no Duration is copied as planned. PlannedFinish is ignored whenever Duration is set.
        /// </summary>
        void SetAllocatedDatesForNewExecutionInstance(JtTaskRow taskRow, JtExecutionInstanceRow ex)
        {

            if (taskRow.PlannedStart != null && taskRow.Duration != null)
            {
                ex.AllocatedStart= taskRow.PlannedStart;
                ex.AllocatedFinish= taskRow.PlannedStart.Value.AddHours(taskRow.Duration.Value);
            }

            if (taskRow.PlannedStart == null && taskRow.Duration != null)
            {
                ex.AllocatedStart= DateTime.Now;
                ex.AllocatedFinish= DateTime.Now.AddHours(taskRow.Duration.Value);
                
            }

            if (taskRow.PlannedStart == null && taskRow.Duration == null)
            {
                ex.AllocatedStart= DateTime.Now;
                ex.AllocatedFinish= DateTime.Now.AddHours(1);
            }

            if (taskRow.PlannedStart != null && taskRow.PlannedFinish == null
                && taskRow.Duration == null)
            {
                ex.AllocatedStart= taskRow.PlannedStart;
                ex.AllocatedFinish = taskRow.PlannedStart.Value.AddHours(1);

            }


            if( taskRow.PlannedStart != null && taskRow.PlannedFinish != null && 
                taskRow.Duration == null )
            {
                ex.AllocatedStart= taskRow.PlannedStart;
                ex.AllocatedFinish= taskRow.PlannedFinish;
            }

        }

        /// <summary>
        /// Creates the current user's own execution instance for a pool task in Assigned state,
        /// plus an assigned work-order row pointing at it. It then submits, requests a sync and
        /// publishes a change for the new order row. The returned key holds the new order sequence,
        /// the task and the new instance sequence.
        /// </summary>
        public async Task<PoolTaskKey> CreateNewExecutionInstanceForPoolTask(MobileWorkOrderRow mobileWorkOrder, JtTaskRow taskRow)
        {
            var newExecutionInstance = new JtExecutionInstanceRow
                                       {
                                           TaskSeq = taskRow.TaskSeq,
                                           Objstate = JtExecutionInstanceStates.Assigned,
                                           ResourceSeq = _userInfo.ResourceSeq,
                                           ResourceId = _userInfo.PersonId,
                                           FixedResource = FndBoolean.False,
                                           DownloadedDate = DateTime.Now,
                                           SentDate = DateTime.Now,
                                           OrganizationSite = taskRow.OrganizationSite
                                       };

            SetAllocatedDatesForNewExecutionInstance(taskRow, newExecutionInstance);

            // These fallbacks and the check below make sure both times are set and the finish is
            // not before the start. For example, PlannedStart 10:00 with PlannedFinish 09:00 and
            // no Duration becomes 10:00 to 11:00.
            if (newExecutionInstance.AllocatedStart == null)
            {
                newExecutionInstance.AllocatedStart = DateTime.Now;
            }

            if (newExecutionInstance.AllocatedFinish == null)
            {
                newExecutionInstance.AllocatedFinish = newExecutionInstance.AllocatedStart.Value.AddHours(1);
            }

            if(newExecutionInstance.AllocatedFinish.Value < newExecutionInstance.AllocatedStart.Value)
            {
                newExecutionInstance.AllocatedFinish = newExecutionInstance.AllocatedStart.Value.AddHours(1);
            }

            // AllocatedHours is the span between the two allocated times, measured in hours
            // through GetDurationTo.
            newExecutionInstance.AllocatedHours = newExecutionInstance.AllocatedStart.HasValue
                ? newExecutionInstance.AllocatedStart.GetDurationTo(newExecutionInstance.AllocatedFinish, DurationUnits.HOURS)
                : null;

            // Filled inside the delegate and handed to FireDataChangeEvent; only the new order row
            // is added to it, not the new instance.
            var attachedRows = new HashSet<RowBase>();
            return await WithDataContextAsync(ctx =>
                                              {
                                                  // Both sequences are drawn inside the same context
                                                  // that inserts the rows, and the instance sequence
                                                  // is requested for this task.
                                                  var insertedExecId = ctx.GetNextExecutionInstanceSeq(taskRow.TaskSeq);
                                                  var insertedMobileWorkOrderId = ctx.GetNextClientWorkOrderSequence();
                                                  newExecutionInstance.ExecutionInstanceSeq = insertedExecId;
                                                  ctx.JtExecutionInstances.InsertOnSubmit(newExecutionInstance);
                                                  // For a Pool or PoolKeep source, a copy of the order
                                                  // row becomes the user's Assigned order for the new
                                                  // instance. Its hold, revisit, reject, suspend and
                                                  // planning flags are cleared and KeepReturn is set
                                                  // to Keep. Any other assignment type gets the
                                                  // instance only.
                                                  if (mobileWorkOrder.AssignmentType == MobileAssignmentType.Pool ||
                                                      mobileWorkOrder.AssignmentType == MobileAssignmentType.PoolKeep)
                                                  {
                                                      var row = ctx.CloneRow(mobileWorkOrder,
                                                                             true);
                                                      row.TaskSeq = taskRow.TaskSeq;
                                                      row.ExecutionInstanceSeq = insertedExecId;
                                                      row.MobileWorkOrderSeq = insertedMobileWorkOrderId;
                                                      row.WoNo = mobileWorkOrder.WoNo;
                                                      row.AssignmentType = MobileAssignmentType.Assigned;
                                                      row.OnHold = FndBoolean.False;
                                                      row.Revisit = FndBoolean.False;
                                                      row.Rejected = FndBoolean.False;
                                                      row.Suspend=FndBoolean.False;
                                                      row.UserId = _userInfo.UserId;
                                                      row.KeepReturn = MobileKeepReturn.Keep;
                                                      row.PlanningNeeded = FndBoolean.False;
                                                      ctx.MobileWorkOrders.InsertOnSubmit(row);
                                                      attachedRows.Add(row);
                                                      
                                                      // A Pool order is deleted once taken, while a
                                                      // PoolKeep order stays;
                                                      // ChangeMobileWorkOrderOnReturn can later delete
                                                      // that one through
                                                      // GetOriginatingPoolKeepMobileWorkOrder.
                                                      if (mobileWorkOrder.AssignmentType == MobileAssignmentType.Pool)
                                                      {
                                                          var workOrderToDelete = ctx.CloneRow(mobileWorkOrder,
                                                                                               false);
                                                          ctx.MobileWorkOrders.DeleteOnSubmit(workOrderToDelete);

                                                      }
                                                  }

                                                  ctx.SubmitChanges(true);

                                                  _syncController.RequestSync();

                                                  FireDataChangeEvent(attachedRows);

                                                  return new PoolTaskKey
                                                         {
                                                             MobileWorkOrderSeq = insertedMobileWorkOrderId,
                                                             TaskSeq = taskRow.TaskSeq,
                                                             ExecutionInstanceSeq = insertedExecId

                                                         };
                                              }, "CreateNewExecutionInstanceForPoolTask");
        }

        /// <summary>
        /// Deletes the given order through a clone, submits, requests a sync and publishes the
        /// deleted row, reporting true once the delegate completes.
        /// </summary>
        public async Task<bool> RemovePoolTask(MobileWorkOrderRow mobileWorkOrder)
        {
            var attachedRows = new HashSet<RowBase>();
            return await WithDataContextAsync(ctx =>
                                              {
                                                  var workOrderToDelete = ctx.CloneRow(mobileWorkOrder,
                                                                                       false);
                                                  ctx.MobileWorkOrders.DeleteOnSubmit(workOrderToDelete);
                                                  attachedRows.Add(workOrderToDelete);
                                                  ctx.SubmitChanges(true);
                                                  _syncController.RequestSync();
                                                  FireDataChangeEvent(attachedRows);
                                                  return true;

                                              }, "RemovePoolTask");
        }

        /// <summary>
        /// Applies up to three return-related changes in one submit: deleting the PoolKeep order
        /// the task came from, marking the order as returned, and starting return travel with its
        /// time record. Nothing is submitted, synced or published when none applies, and the result
        /// tells whether anything changed. A null task or order gives false.
        /// </summary>
        public async Task<bool> ChangeMobileWorkOrderOnReturn(WorkTask workTask, bool isReturn, bool removePoolKeepTask, bool startReturnTravel)
        {
            if (workTask?.MobileWorkOrder == null)
            {
                return false;
            }

            // Captured by the delegate so each branch can flag a change.
            var hasChanged = false;

            return await WithDataContextAsync(ctx =>
                                              {
                                                  var attachedRows = new HashSet<RowBase>();
                                                  if (removePoolKeepTask)
                                                  {
                                                      // The originating order is looked up by the task's
                                                      // WoNo and TaskSeq.
                                                      var sourceMobileWorkOrder = ctx.GetOriginatingPoolKeepMobileWorkOrder(workTask.MobileWorkOrder
                                                                                                                               ?.WoNo,
                                                                                                                             workTask.TaskSeq);
                                                      // Only an order still of PoolKeep type is deleted; a
                                                      // source of any other type is left in place.
                                                      if (sourceMobileWorkOrder != null
                                                          && sourceMobileWorkOrder.AssignmentType == MobileAssignmentType.PoolKeep)
                                                      {
                                                          ctx.MobileWorkOrders.DeleteOnSubmit(sourceMobileWorkOrder);
                                                          attachedRows.Add(sourceMobileWorkOrder);
                                                          hasChanged = true;
                                                      }
                                                  }

                                                  // A task already returned is not marked again, so a
                                                  // repeated call does not count as a change.
                                                  if (isReturn  && !workTask.IsReturned)
                                                  {
                                                      ctx.MobileWorkOrders.Attach(workTask.MobileWorkOrder);
                                                      workTask.MobileWorkOrder.KeepReturn = MobileKeepReturn.Return;
                                                      attachedRows.Add(workTask.MobileWorkOrder);
                                                      hasChanged = true;
                                                  }

                // Return travel is set on a clone of the order row, then StartReturnTravel time
                // data is recorded for the task.
                if(startReturnTravel)
                                                  {
                    var mw = StopStartReturnTravel(ctx, workTask, MobileReturnTravel.Start);
                    attachedRows.Add(mw);
                    TimeReportHelper.UpdateTimeData(ctx,
                                                    workTask,
                                                    ExecutionInstanceTransition.StartReturnTravel,
                                                    _permissions,
                                                    _userInfo);

                    hasChanged = true;
                }

                                                  if (hasChanged)
                                                  {
                                                      ctx.SubmitChanges(true);
                                                      _syncController.RequestSync();
                                                      FireDataChangeEvent(attachedRows);
                                                  }
                                                  return hasChanged;

                                              }, "ChangeMobileWorkOrderOnReturn");
        }

        /// <summary>
        /// Sets ReturnTravel to the given state and records matching time data: Finish maps to
        /// StopReturnTravel and any other state to StartReturnTravel. Unlike
        /// ChangeMobileWorkOrderOnReturn, it always submits, syncs and publishes.
        /// </summary>
        public async Task StopStartReturnTravel(WorkTask workTask, MobileReturnTravel state)
        {
            await WithDataContextAsync(ctx =>
                                              {
                    // The set holds just the clone returned by the private overload.
                    var rows = new HashSet<RowBase>();
                    rows.Add(StopStartReturnTravel(ctx, workTask, state));

                    HashSet<RowBase> attachedRows = rows;

                TimeReportHelper.UpdateTimeData(ctx,
                                                    workTask,
                                                    state == MobileReturnTravel.Finish ? ExecutionInstanceTransition.StopReturnTravel : ExecutionInstanceTransition.StartReturnTravel,
                                                    _permissions,
                                                    _userInfo);

                ctx.SubmitChanges(true);
                _syncController.RequestSync();
                FireDataChangeEvent(attachedRows);

                return;
                                              }, "StopStartReturnTravel");
        }

        /// <summary>
        /// Makes the change on a clone attached to the context and returns that clone, which
        /// callers add to the rows they publish.
        /// </summary>
        MobileWorkOrderRow StopStartReturnTravel(AppsDataContext ctx, WorkTask workTask, MobileReturnTravel state)
        {
            var rowToUpdate = ctx.CloneRow(workTask.MobileWorkOrder,
                                             false);
                                                      ctx.MobileWorkOrders.Attach(rowToUpdate);
            rowToUpdate.ReturnTravel = state;


            return rowToUpdate;
        }

        /// <summary>
        /// Publishes a DataChangedEvent for the rows, tagged "User", on a thread-pool task that is
        /// not awaited, so callers return without waiting for subscribers. Nothing is published
        /// when there is no aggregator or the set is empty. The meta model is read before the task
        /// starts. A failure inside the task goes to the logger, when one is present, as non-fatal.
        /// </summary>
        void FireDataChangeEvent(HashSet<RowBase> rows)
        {
            if (_eventAggregator != null &&
                rows.Any())
            {
                var metaModel = _db.GetMetaModel();
                Task.Run(() =>
                         {
                             try
                             {
                     var args = DataChangedEventArgs.FromRows(metaModel, rows, "User");
                                 _eventAggregator.GetEvent<DataChangedEvent>().Publish(args);
                             }
                             catch (Exception ex)
                             {
                                 if (_logger != null)
                                 {
                                     _logger.HandleException(ExceptionType.NonFatal,
                                                             ex);
                                 }
                             }
                         });
            }
        }

        public Task<bool> ShowOnHoldReasonDialog()
        {
            // Completes at once with true.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Inserts a new execution instance and a Pool or PoolKeep order for it, then steps the
        /// instance toward state (Accepted by default) from the Objstate the caller set, through
        /// ProgressEiState. Returns false for a null row, a missing TaskSeq or a task not found in
        /// the context. A requested KeepReturn of Return is applied only after that progression.
        /// </summary>
        public async Task<bool> CreateExecutionInstance(JtExecutionInstanceRow jtExecutionInstance, bool isTaskKeep = false, MobileKeepReturn? keepReturn = null, JtExecutionInstanceStates? state = JtExecutionInstanceStates.Accepted )
        {
            if (jtExecutionInstance == null ||
                jtExecutionInstance.TaskSeq == null)
            {
                return false;
            }

            // The four timestamps are saved and cleared so the row is inserted without them.
            // ProgressEiState hands them back, and they return only when the instance reaches
            // Workstarted or Completed; if no progression runs, the row keeps them cleared.
            var savedAssignmentStart = jtExecutionInstance.AssignmentStart;
            var savedWorkStart = jtExecutionInstance.WorkStart;
            var savedAssignmentFinish = jtExecutionInstance.AssignmentFinish;
            var savedWorkFinish = jtExecutionInstance.WorkFinish;
            jtExecutionInstance.WorkStart = null;
            jtExecutionInstance.WorkFinish = null;
            jtExecutionInstance.AssignmentStart = null;
            jtExecutionInstance.AssignmentFinish = null;
            var insertedRows = new HashSet<RowBase>();
            // Both locals are set inside the delegate and read after it, for the progression and
            // the deferred Return.
            long mobileWorkOrderSeq = 0;
            bool setReturnOnMobileWorkOrder = false;

            var res = await WithDataContextAsync(ctx =>
                                                 {
                                                     // The task row supplies the TaskSeq and WoNo for the
                                                     // new order.
                                                     var jtTask = ctx.GetTask(jtExecutionInstance.TaskSeq);
                                                     if (jtTask == null)
                                                     {
                                                         return false;
                                                     }

                                                     // Sequences come from the client generators here,
                                                     // while the pool path uses
                                                     // GetNextExecutionInstanceSeq.
                                                     var execInstanceId = ctx.GetNextClientExecutionInstanceSequence(jtTask.TaskSeq);
                                                     var mobileWorkOrderId = ctx.GetNextClientWorkOrderSequence();

                                                     // Dates, site, resource and sequence are assigned
                                                     // here, overwriting whatever the caller put on the
                                                     // row.
                                                     jtExecutionInstance.DownloadedDate = DateTime.Now;

                                                     jtExecutionInstance.FixedResource = FndBoolean.False;
                                                     jtExecutionInstance.OrganizationSite = _userInfo.OrgCode;
                                                     jtExecutionInstance.ResourceSeq = _userInfo.ResourceSeq;
                                                     jtExecutionInstance.SentDate = DateTime.Now;
                                                     jtExecutionInstance.ExecutionInstanceSeq = execInstanceId;

                                                     ctx.JtExecutionInstances.InsertOnSubmit(jtExecutionInstance);
                                                     insertedRows.Add(jtExecutionInstance);

                                                     // isTaskKeep picks PoolKeep, otherwise Pool;
                                                     // PlanningNeeded below follows the same flag.
                                                     var mobileWorkOrder = new MobileWorkOrderRow
                                                                           {
                                                                               AssignmentType=(isTaskKeep ? MobileAssignmentType.PoolKeep : MobileAssignmentType.Pool),
                            ExecutionInstanceSeq=jtExecutionInstance.ExecutionInstanceSeq,
                            TaskSeq=jtTask.TaskSeq
                                                                           };

                        // A requested Return is stored as Keep for now and set after progression.
                        // A null keepReturn becomes Return straight away, and Keep stays Keep.
                        if (keepReturn != null &&
                                                         keepReturn.Value == MobileKeepReturn.Return)
                        {
                            mobileWorkOrder.KeepReturn = MobileKeepReturn.Keep;
                            setReturnOnMobileWorkOrder = true;
                        }
                        else
                        {
                            mobileWorkOrder.KeepReturn = keepReturn ?? MobileKeepReturn.Return;
                                                     }


                                                     mobileWorkOrder.MobileWorkOrderSeq = mobileWorkOrderId;
                                                     mobileWorkOrder.Rejected = FndBoolean.False;
                                                     mobileWorkOrder.Revisit = FndBoolean.False;
                                                     mobileWorkOrder.Suspend = FndBoolean.False;
                                                     mobileWorkOrder.OnHold = FndBoolean.False;
                        mobileWorkOrder.TaskSeq= jtTask.TaskSeq;
                                                     mobileWorkOrder.UserId = _userInfo.UserId;
                        mobileWorkOrder.WoNo= jtTask.WoNo;
                        mobileWorkOrder.PlanningNeeded = isTaskKeep ? FndBoolean.True : FndBoolean.False;

                        mobileWorkOrderSeq = mobileWorkOrder.MobileWorkOrderSeq;
                        ctx.MobileWorkOrders.InsertOnSubmit(mobileWorkOrder);
                                                     insertedRows.Add(mobileWorkOrder);

                                                     ctx.SubmitChanges();

                                                     return true;

                                                 }, "CreateExecutionInstance");

            if (res)
            {
                // A null state or Assigned skips progression; any other target is stepped toward
                // from the stored Objstate.
                if(state.HasValue && state.Value != JtExecutionInstanceStates.Assigned)
                {
                    await ProgressEiState(mobileWorkOrderSeq,state, keepReturn, savedAssignmentStart, savedWorkStart, savedAssignmentFinish, savedWorkFinish);
                }
                // The order is reloaded by its sequence and attached before KeepReturn becomes
                // Return; a missing row is skipped.
                if (setReturnOnMobileWorkOrder)
                {
                    await WithDataContextAsync(ctx =>
                                               {
                        var mwo = ctx.MobileWorkOrders.Where(w => w.MobileWorkOrderSeq == mobileWorkOrderSeq).FirstOrDefault();
                        if (mwo != null)
                        {
                            ctx.MobileWorkOrders.Attach(mwo);
                    mwo.KeepReturn = MobileKeepReturn.Return;
                                        ctx.SubmitChanges();
                                               }
                                           }, "CreateExecutionInstance");
                                                 }
                // Both inserted rows are published and a sync is requested only when the insert
                // succeeded.
                FireDataChangeEvent(insertedRows);
                _syncController.RequestSync();
            }

            return res;
        }


        /// <summary>
        /// Steps through Accept, StartWork and Complete until the target state is reached,
        /// reloading after each step. If a step is refused, or the target lies outside that path,
        /// progression stops at the state reached so far.
        /// </summary>
        async Task ProgressEiState(long mobileWorkOrderSeq, JtExecutionInstanceStates? finalState, MobileKeepReturn? keepReturn, DateTime? savedAssignmentStart = null, DateTime? savedWorkStart = null, DateTime? savedAssignmentFinish = null, DateTime? savedWorkFinish = null)
        {
            // The task is reloaded after each step because TransitionWorkTaskAsync returns false
            // when events are off, so the stored Objstate is the only indicator of progress.
            var wo = await WithDataContextAsync(ctx => GetWorkTask(ctx, mobileWorkOrderSeq, _userInfo.UserId), "ProgressEiState");
            var state = wo.JtExecutionInstance;

            // For a target of Completed starting from Assigned, the loop runs Accept, StartWork
            // and then Complete. Reaching any state not named in the switch ends the method.
            while (state.Objstate != finalState)
            {
                var previousState = state.Objstate;
                ExecutionInstanceTransition transition = ExecutionInstanceTransition.Accept;
                switch (state.Objstate)
                {
                    case JtExecutionInstanceStates.Assigned:
                        transition = ExecutionInstanceTransition.Accept;
                        break;
                    case JtExecutionInstanceStates.Accepted:
                        transition = ExecutionInstanceTransition.StartWork;
                        break;
                    case JtExecutionInstanceStates.Workstarted:
                        transition = ExecutionInstanceTransition.Complete;
                        break;
                    default:
                        return;

                }

                // Each step is an automatic transition without events, so no log data or time
                // records are written. All four saved times are passed every time, and the state
                // reached decides which apply.
                await TransitionWorkTaskAsync(mobileWorkOrderSeq, new ExecutionInstanceTransitionOptions() { Transition=transition,ReturnType=keepReturn,RaiseTransitionEvents=false }, true,
                    false,savedAssignmentStart,savedWorkStart,savedAssignmentFinish,savedWorkFinish);
                wo = await WithDataContextAsync(ctx => GetWorkTask(ctx, mobileWorkOrderSeq, _userInfo.UserId), "ProgressEiState");
                state = wo.JtExecutionInstance;
                // An unchanged state means the step was refused; breaking here keeps the loop from
                // repeating it forever.
                if (state.Objstate == previousState)
                {
                    break;
                }

            }

        }

        public async Task<bool> IsFromPoolKeepTask(WorkTask workTask )
        {
            // True when an originating PoolKeep order exists for the task's WoNo and TaskSeq.
            return await WithDataContextAsync(ctx => ctx.GetOriginatingPoolKeepMobileWorkOrder(workTask.WoNo, workTask.TaskSeq)!=null, "IsFromPoolKeepTask");
        }

        /// <summary>
        /// Acts only on tasks in a visit chain whose instance is not Cancelled. The instance is
        /// attached to the update handler and TimeToCompletion is overwritten only when a value is
        /// given. TimeToCompleteUpdated is always stamped before submitting.
        /// </summary>
        public async Task ProcessWorkAssignmentChain(WorkTask workTask, double? timeToCompletion = null)
        {
            if (!workTask.HasVisitChain)
            {
                return;
            }
            if (workTask.JtExecutionInstance.Objstate != JtExecutionInstanceStates.Cancelled)
            {
                _updateHandler.Attach(workTask.JtExecutionInstance);
                if (timeToCompletion != null)
                {
                    workTask.JtExecutionInstance.TimeToCompletion = timeToCompletion;
                }
                workTask.JtExecutionInstance.TimeToCompleteUpdated = DateTime.Now;
                await _updateHandler.SubmitChangesAsync();
            }
        }

    }

}
