/*
 * Combines a mobile work order, its active work order, a task row, an optional execution instance
 * and a priority into one work task. The rows are set once in the constructor and are read-only
 * afterwards; the derived properties read them on each access, except IsAssigned, which is fixed
 * at construction. StateLabel, WorkState and ExecutionInstanceState all branch on the execution
 * instance state, treating a missing execution instance as pool work or reporting.
 * ExecutionInstanceState resolves an IExecutionState service on first use and returns what that
 * service gives for the current state.
 */
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /*
     * This class is a result of the merge of Work Orders and the Execution Instances
     */
    public class WorkTask
    {
        /// <summary>
        /// Resolved lazily on the first ExecutionInstanceState read and reused afterwards.
        /// </summary>
        private IExecutionState _executionState;
        public WorkTask(
            MobileWorkOrderRow mobileWorkOrder, 
            ActiveWorkOrderRow activeWorkOrder, 
            JtTaskRow jtTask, 
            JtExecutionInstanceRow jtExecutionInstance, 
            MaintenancePriorityRow priority,
            string userId)
        {
            MobileWorkOrder = mobileWorkOrder;
            ActiveWorkOrder = activeWorkOrder;
            JtTask = jtTask;
            JtExecutionInstance = jtExecutionInstance;
            Priority = priority;

            // EINs are null for assigned
            IsAssigned = this.JtTask != null && jtExecutionInstance == null;
        }

        public ActiveWorkOrderRow ActiveWorkOrder { get; private set; }
        public MobileWorkOrderRow MobileWorkOrder { get; private set; }
        public JtTaskRow JtTask { get; private set; }
        public JtExecutionInstanceRow JtExecutionInstance { get; private set; }
        public MaintenancePriorityRow Priority { get; private set; }
        public long TaskSeq
        {
            // Reads JtTask directly, so it requires a task row.
            get { return JtTask.TaskSeq; }
        }
        public long? ExecutionInstanceSeq
        {
            // Null when there is no execution instance.
            get { return JtExecutionInstance?.ExecutionInstanceSeq; }
        }
        public long WoNo
        {
            // Reads WoNo.Value from the mobile work order, so that value must be present.
            get { return MobileWorkOrder.WoNo.Value; }
        }
        public long MobileWorkOrderSeq
        {
            get { return MobileWorkOrder.MobileWorkOrderSeq; }
        }
        public bool HasExecutionInstance
        {
            get { return JtExecutionInstance != null; }
        }
        public bool IsPool
        {
            get {  return MobileWorkOrder.IsPool; }
        }
        public bool IsPoolKeep
        {
            get { return MobileWorkOrder.IsPoolKeep;}
        }
        /// <summary>
        /// True is this is a pool keep that has been planned for a resource
        /// </summary>
        public bool IsPoolKeepWithExecutionInstance
        {
            // For example a pool keep order whose execution instance is null gives false; once an
            // instance exists it gives true.
            get { return this.IsPoolKeep && this.HasExecutionInstance; }
        }
        public bool IsToPlan
        {
            // False when there is no execution instance, since a null state never equals Assigned;
            // otherwise it needs state Assigned and assignment type NewKeep.
            get { return JtExecutionInstance?.Objstate == JtExecutionInstanceStates.Assigned && MobileWorkOrder?.AssignmentType == MobileAssignmentType.NewKeep; }
        }
        public bool IsOnHold
        {
            get { return MobileWorkOrder != null && MobileWorkOrder.OnHold == FndBoolean.True; }
        }
        public bool IsReturned
        {
            // A missing KeepReturn is treated as Keep and counts as not returned; any other value
            // counts as returned.
            get { return MobileWorkOrder != null && MobileWorkOrder.KeepReturn.GetValueOrDefault(MobileKeepReturn.Keep) != MobileKeepReturn.Keep; }
        }
        public bool HasVisitChain { get; set; }

        public bool IsAssigned { get; private set; }

        public string StateLabel
        {
            get
            {
                // Pool work without an execution instance gets the pool or pool keep label before
                // any state is checked.
                if (JtExecutionInstance == null && IsPool)
                {
                    return IsPoolKeep 
                        ? Localisation.Properties.Resources.PoolKeep
                        : Localisation.Properties.Resources.Pool;
                }

                // To plan is checked before the raw state, so an Assigned NewKeep instance shows
                // the to-plan label instead of its state name.
                if (IsToPlan) { return Localisation.Properties.Resources.ToPlan; }
                // Null for a non-pool task that has no execution instance.
                return JtExecutionInstance?.Objstate.ToLocalisedString();
            }
        }

        public ExecutionInstanceWorkState WorkState
        {
            get
            {
                // A task without an execution instance counts as reporting.
                if (JtExecutionInstance == null) { return ExecutionInstanceWorkState.Reporting; }

                switch (JtExecutionInstance.Objstate)
                {
                    case JtExecutionInstanceStates.Assigned:
                        return ExecutionInstanceWorkState.Planning;
                    case JtExecutionInstanceStates.Accepted:
                    case JtExecutionInstanceStates.Onroute:
                    case JtExecutionInstanceStates.Waitingatlocation:
                    case JtExecutionInstanceStates.Workstarted:
                    case JtExecutionInstanceStates.Pendingcompletion:
                        return ExecutionInstanceWorkState.Working;
                    // Any state not listed above falls to reporting.
                    default:
                        return ExecutionInstanceWorkState.Reporting;
                }
            }
        }

        public EIKey ToEiKey()
        {
            // Null when no execution instance exists.
            return this.JtExecutionInstance?.ToKey();
        }

        public WorkTaskKey ToKey()
        {
            // The work order number comes from ActiveWorkOrder while the sequence comes from
            // MobileWorkOrder, so both rows and JtTask must be set; the execution instance
            // sequence may be null.
            return new WorkTaskKey(this.ActiveWorkOrder.WoNo, this.MobileWorkOrder.MobileWorkOrderSeq, this.JtTask.TaskSeq,
                this.JtExecutionInstance?.ExecutionInstanceSeq);
        }

        public string TaskSeqDisplay => JtTask.TaskSeqDisplay;

        // Returns the IEiState interface of the current EI state
        public IEiStateBase ExecutionInstanceState => LoadState();

        /// <summary>
        /// Runs on every ExecutionInstanceState read; each listed state maps to the matching method
        /// on the resolved service.
        /// </summary>
        private IEiStateBase LoadState()
        {
            if (_executionState == null)
            {
                // Looked up once and cached in the field, so later reads skip the lookup.
                _executionState = Resolver.Resolve<IExecutionState>();
            }

            switch (JtExecutionInstance?.Objstate)
            {
                case JtExecutionInstanceStates.Accepted:
                    return _executionState.Accepted(this);
                case JtExecutionInstanceStates.Assigned:
                    return _executionState.Assigned(this);
                case JtExecutionInstanceStates.Cancelled:
                    return _executionState.Cancelled(this);
                case JtExecutionInstanceStates.Completed:
                    return _executionState.Completed(this);
                case JtExecutionInstanceStates.Incompleted:
                    return _executionState.Incomplete(this);
                case JtExecutionInstanceStates.Onroute:
                    return _executionState.OnRoute(this);
                case JtExecutionInstanceStates.Pendingcompletion:
                    return _executionState.PendingCompletion(this);
                case JtExecutionInstanceStates.Waitingatlocation:
                    return _executionState.WaitingAtLocation(this);
                case JtExecutionInstanceStates.Workstarted:
                    return _executionState.WorkStarted(this);

                default:
                    // With no or an unlisted state, pool work is handled as Assigned and anything
                    // else gets null, so callers must allow for a null state.
                    if (this.IsPool)
                    {
                        return _executionState.Assigned(this);
                    }
                    return null;
            }
        }
    }
}
