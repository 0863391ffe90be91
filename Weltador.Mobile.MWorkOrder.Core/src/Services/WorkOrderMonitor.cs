/*
 * Watches for data changes caused by sync and, on each one, reloads the current user's work tasks,
 * compares them with the tasks held from the previous pass and publishes the differences as a
 * DataSyncChangesEvent. The constructor subscribes to DataChangedEvent and starts one pass at
 * once; Dispose removes the subscription. Each pass uses a fresh data context, auto-accepts new
 * non-pool tasks whose workflow has an ACCEPT action, and writes download journal entries before
 * publishing. The task list in _knownWorkTasks is the only state carried between passes, and
 * errors in a pass are logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using DataChangedEvent = WelriVio.AppData.DataChangedEvent;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Utility;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Services
{
    /// <summary>
    /// Tracks the user's work tasks after each sync, auto-accepts matching
    /// work tasks, records download journal entries and publishes the changes.
    /// </summary>
    public sealed class WorkOrderMonitor : IWorkOrderMonitor, IDisposable
    {
        private readonly IAppsDataContextProvider _db;
        private readonly ILogger _logger;
        private readonly IEventAggregator _eventAggregator;
        private readonly IUser _userInfo;
        private readonly ISyncController _syncController;
        private readonly IExecutionInstanceHandler _executionInstanceHandler;
        private readonly IMWOApplication _app;
        /// <summary>
        /// Set while a pass runs so that a trigger arriving meanwhile returns at once instead of
        /// starting a second pass.
        /// </summary>
        private bool _runningPostSyncTasks;
        private bool _includeSeparate;
        private bool _includeRoute;
        /// <summary>
        /// Stays false until the first pass publishes, which makes that event's IsFirstReport true.
        /// </summary>
        private bool _hasAlreadyRun;
        /// <summary>
        /// Starts empty, so every task loaded on the first pass counts as new.
        /// </summary>
        private IEnumerable<WorkTask> _knownWorkTasks = new WorkTask[0];

        public WorkOrderMonitor(
            IAppsDataContextProvider db,
            ILogger logger,
            ISyncController syncController,
            IEventAggregator eventAggregator,
            IAppPermissions permissions,
            IUser userInfo,
            IExecutionInstanceHandler executionInstanceHandler,
            IMWOApplication app)
        {
            _db = db;
            _logger = logger;
            _eventAggregator = eventAggregator;
            _userInfo = userInfo;
            _syncController = syncController;
            _executionInstanceHandler = executionInstanceHandler;
            _app = app;
            _includeSeparate = permissions.CanManageWorkOrderType();
            _includeRoute = permissions.CanManageWorkOrderType();

            eventAggregator.GetEvent<DataChangedEvent>().Subscribe(OnDataChanged);

            // The first pass runs on a background task, so the constructor returns without waiting
            // for it.
            RunPostSyncTasks();
        }

        private void OnDataChanged(DataChangedEventArgs args)
        {
            // Data changes with any other cause are ignored.
            if (args.Cause == "Sync")
                RunPostSyncTasks();
        }

        private void RunPostSyncTasks()
        {
            Task.Run(async () =>
                {
                    if (_runningPostSyncTasks)
                        return;

                    _runningPostSyncTasks = true;
                    await PostSyncTasks();
                    // PostSyncTasks catches its own exceptions, so this reset is reached after a
                    // failing pass too.
                    _runningPostSyncTasks = false;
                });
        }

        private async Task PostSyncTasks()
        {
            try
            {
                var ctx = _db.CreateDataContext();

                // new 'context' to deal with new data after sync

                var oldKnownWorkTasks = _knownWorkTasks;

                // The old sequence numbers are taken before _knownWorkTasks is replaced on the
                // next line.
                long[] oldKnownTaskSeqs = oldKnownWorkTasks.Select(i => i.TaskSeq).ToArray();
                _knownWorkTasks = ctx.GetWorkTasks(_userInfo.UserId);
                var knownTaskSeqs = _knownWorkTasks.Select(i => i.TaskSeq).ToArray();

                // With old TaskSeqs {1, 2} and reloaded TaskSeqs {2, 3}, task 3 is new here and
                // task 1 is reported later as removed.
                List<WorkTask> newAllWorkTasks = _knownWorkTasks.Where(i => !oldKnownTaskSeqs.Contains(i.TaskSeq)).ToList();

                // Pool tasks are left out of auto-accept and NewWorkTasks, but they still get
                // journal entries and set HasPoolTasks.
                List<WorkTask> newWorkTasks = newAllWorkTasks.Where(
                    i => !i.IsPool).ToList();

                bool hasPool = newAllWorkTasks.Where(i => i.IsPool).Any();

                var autoAcceptWorkTasks = await WorkflowAutoAccept(ctx, newWorkTasks);

                // insert into journal download
                if (newAllWorkTasks.Count() > 0)
                {
                    AddDownloadedJournalEntries(ctx, newAllWorkTasks);
                }

                var args = new Weltador.Mobile.MWorkOrder.Events.Events.DataSyncChangesEventArgs()
                {
                    IsFirstReport = !_hasAlreadyRun,

                    AutoAssignedWorkTasks = autoAcceptWorkTasks.ToArray(),

                    RemovedWorkTasks = oldKnownWorkTasks.Where(i => !knownTaskSeqs.Contains(i.TaskSeq)).ToArray(),
                    NewWorkTasks = newWorkTasks.ToArray(),
                    HasPoolTasks = hasPool
                };

                _eventAggregator.GetEvent<DataSyncChangesEvent>().Publish(args);

                // Set only after publishing, so if a pass fails earlier the next successful one is
                // still reported as the first.
                _hasAlreadyRun = true;

                // Logs the user's task count against the active work orders in the context.
                _logger.Information(string.Format("Device work orders updated: {0}/{1} visible",
                                    _knownWorkTasks.Count(),
                                    ctx.ActiveWorkOrders.Count()));
            }
            catch (Exception ex)
            {
                _logger.HandleException(ExceptionType.Unexpected, ex);
            }
        }

        /// <summary>
        /// For New workTasks which match the workflow, action ACCEPT ,
        /// UsedInApplication is MWO and not marked in UI as yet
        /// </summary>
        private async Task<IEnumerable<WorkTask>> WorkflowAutoAccept(AppsDataContext ctx, IEnumerable<WorkTask> workTasks)
        {
            List<WorkTask> autoAcceptTasks = new List<WorkTask>();

            // Filter out any work order not in an appropriate state
            //
            var possiblyAutoAcceptTasks =
                from i in workTasks
                where i.JtExecutionInstance.Objstate == JtExecutionInstanceStates.Assigned && !i.IsToPlan
                select i;

            // With no new tasks, the method returns an empty list without touching the workflow
            // tables.
            if (workTasks.Any())
            {
                foreach (var workTask in possiblyAutoAcceptTasks)
                {
                    // A task is accepted only when its workflow configuration filter matches and
                    // that configuration has an ACCEPT action marked as used in the application.
                    MobileWorkflowCfgFilterRow filter = WorkflowHelper.GetMatchingWorkflowConfigurationFilter(ctx, workTask.JtTask);

                    if (filter != null && ctx.MobileWorkflowCfgActions.Any(i => i.ConfigurationSeq == filter.ConfigurationSeq && i.Action == "ACCEPT" && i.UsedInApplication == FndBoolean.True))
                    {
                        // Transition events are switched off; the accepted tasks are reported
                        // instead through AutoAssignedWorkTasks in the published event.
                        var options = new ExecutionInstanceTransitionOptions
                        {
                        Transition = Data.Enumerations.ExecutionInstanceTransition.Accepted,
                        RaiseTransitionEvents = false,
                    };
                        // The AUTO_TIME_RECORDS workflow action decides whether actual time usage
                        // is allowed for the transition.
                        bool allowActualTimeUsage = WorkflowHelper.IsActionAllowedByWorkflow(ctx, workTask.JtTask, "AUTO_TIME_RECORDS");

                        // Each transition is awaited before the next task is checked.
                        await _executionInstanceHandler
                        .TransitionWorkTaskAsync(workTask.MobileWorkOrder.MobileWorkOrderSeq, options, false, allowActualTimeUsage);
                        autoAcceptTasks.Add(workTask);
                    }
                }

                if (autoAcceptTasks.Any())
                {
                    // Changes are submitted once, after every transition, and a sync is requested
                    // only if at least one task was accepted.
                    ctx.SubmitChanges(false);

                    // ask for the Accepted work tasks that autoaccepted to be synced with server
                    _syncController.RequestSync();
                }
            }

            return autoAcceptTasks;
        }

        /// <summary>
        /// Adds rows to local journal for downloaded WTs
        /// </summary>
        private void AddDownloadedJournalEntries(AppsDataContext ctx, IEnumerable<WorkTask> addedWorkTasks)
        {
            if (addedWorkTasks == null || !addedWorkTasks.Any())
            {
                return;
            }

            try
            {
                // Without a current account and device id no journal entry can be written, so
                // nothing is recorded.
                if ((_app.CurrentAccount == null) || (_app.CurrentAccount.DeviceId == null))
                    return;

                // Only tasks whose execution instance exists, has a sequence and has no download
                // date yet are kept, keyed by WoNo, TaskSeq and execution instance sequence; a
                // duplicate key makes ToDictionary throw, which the catch below logs.
                Dictionary<Tuple<long, long, long>, WorkTask> hashed = addedWorkTasks
                .Where(x => x.JtExecutionInstance != null && x.JtExecutionInstance.DownloadedDate == null && x.ExecutionInstanceSeq.HasValue)
                .ToDictionary(x => new Tuple<long, long, long>(x.WoNo, x.TaskSeq, x.ExecutionInstanceSeq.Value));

                // Candidates are work orders with a non-negative WoNo whose journal flag is false
                // or not set.
                var workOrdersWithoutEntry = ctx.MobileWorkOrders.Where(x => x.WoNo >= 0 && (x.AddedDownloadedJournalEntry == false || x.AddedDownloadedJournalEntry == null));

                var pendingEntryCandidates = workOrdersWithoutEntry.ToList();

                var workOrdersToJournal = new List<MobileWorkOrderRow>();

                // remove workorders that don't need to be processed
                foreach (var mobileWorkOrderRow in pendingEntryCandidates)
                {
                    // check if the wo number matches
                    var wts = hashed.Where(i => i.Key.Item1 == mobileWorkOrderRow.WoNo);

                    // add if it exists, or if it is a pool wt
                    if ((wts != null && wts.Any()) || mobileWorkOrderRow.IsPool)
                    {
                        workOrdersToJournal.Add(mobileWorkOrderRow);
                    }
                }

                if (workOrdersToJournal != null && !workOrdersToJournal.Any())
                {
                    return;
                }

                // One timestamp is shared by every journal entry and download date written in this
                // pass.
                var downloadedTime = DateTime.Now;

                // add the required journal entries
                foreach (var workOrder in workOrdersToJournal)
                {
                    // A missing WoNo is written as 0.
                    ctx.PerformSaveAddJournalEntry(
                        _app.CurrentAccount.DeviceId.Value,
                        workOrder.WoNo.GetValueOrDefault(0),
                        workOrder.TaskSeq.Value,
                        workOrder.ExecutionInstanceSeq,
                        _userInfo.UserId,
                        downloadedTime);
                }

                // The journal entries are submitted before the work orders are flagged.
                ctx.SubmitChanges(true);

                foreach (var workOrder in workOrdersToJournal)
                {
                    // Each row is attached before its flag is set so the context tracks the change
                    // for the second submit.
                    ctx.MobileWorkOrders.Attach(workOrder);
                    workOrder.AddedDownloadedJournalEntry = true;
                }

                // mark all the execution instance download dates
                var ei = ctx.JtExecutionInstances.Where(ex => ex.DownloadedDate == null);

                foreach (var executionInstance in ei.ToList())
                {
                    ctx.JtExecutionInstances.Attach(executionInstance);
                    executionInstance.DownloadedDate = downloadedTime;
                }

                // Saves the journal flags and download dates together, then asks for a sync so the
                // entries reach the server.
                ctx.SubmitChanges(true);

                // sync immediately if possible
                _syncController.RequestSync();
            }
            catch (Exception e)
            {
                _logger.HandleException(ExceptionType.Unexpected, e);
            }
        }

        public void Dispose()
        {
            // A pass already running continues after unsubscribing; only later data changes are
            // ignored.
            _eventAggregator.GetEvent<DataChangedEvent>().Unsubscribe(OnDataChanged);
        }
    }
}
