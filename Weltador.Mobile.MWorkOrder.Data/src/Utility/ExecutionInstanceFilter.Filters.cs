/*
 * Builds the predicates behind the quick filters of the work order list and the pool task list,
 * plus a workflow-based pick of the user's visits. Each branch reads any rows it needs from other
 * tables into arrays first, then returns an expression that only tests the row against those
 * arrays or against the day boundaries. The day boundaries are computed once per call, so a
 * predicate keeps the day it was built on. The private helpers collect task sequences for the
 * priority and PM branches and turn them into a task-sequence membership test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
    /// <summary>
    /// The quick filters. Each filter is an expression over the execution instance (or, for pool
    /// tasks, the task); what it needs from other tables is read first, so the expression itself
    /// only compares values. Dates are compared with the planned (allocated) start.
    /// </summary>
    public partial class ExecutionInstanceFilter
    {
        public Expression<Func<JtExecutionInstanceRow, bool>> ApplyFilter(AppsDataContext ctx, WorkOrderFilter filter)
        {
            // Boundaries start at local midnight. For example, a start at 23:30 today passes
            // Today, while one at 00:00 tomorrow fails Today and passes Tomorrow.
            var today = DateTime.Today;
            var tomorrow = today.AddDays(1);
            var dayAfterTomorrow = today.AddDays(2);
            var nextWeek = today.AddDays(7);

            switch (filter)
            {
                case WorkOrderFilter.All:
                    return x => true;
                case WorkOrderFilter.Overdue:
                case WorkOrderFilter.NavigationOverdue:
                    // A null AllocatedStart compares false, so unplanned visits never count as
                    // overdue. Visits that are finished, cancelled or ended without completion are
                    // excluded whatever their start.
                    return x => x.AllocatedStart < today && x.Objstate != JtExecutionInstanceStates.Completed
                                && x.Objstate != JtExecutionInstanceStates.Cancelled && x.Objstate != JtExecutionInstanceStates.Incompleted;
                case WorkOrderFilter.Today:
                case WorkOrderFilter.NavigationToday:
                    return x => x.AllocatedStart >= today && x.AllocatedStart < tomorrow;
                case WorkOrderFilter.Tomorrow:
                case WorkOrderFilter.NavigationTomorrow:
                    return x => x.AllocatedStart >= tomorrow && x.AllocatedStart < dayAfterTomorrow;
                case WorkOrderFilter.Future:
                    // Future starts at tomorrow rather than the day after, so a visit planned for
                    // tomorrow matches both Tomorrow and Future.
                    return x => x.AllocatedStart >= tomorrow;
                case WorkOrderFilter.Week:
                case WorkOrderFilter.NavigationWeek:
                    // Covers seven days, today through the sixth day ahead, because nextWeek is
                    // exclusive.
                    return x => x.AllocatedStart >= today && x.AllocatedStart < nextWeek;
                case WorkOrderFilter.Unplanned:
                    return x => x.AllocatedStart == null;
                case WorkOrderFilter.ServiceOrder:
                    // Work done for a customer.
                    return ForTasks(ctx.JtTasks.Where(t => t.CustomerNo != null).ToArray());
                case WorkOrderFilter.BudgetedTime:
                    // A visit with hours allocated to it.
                    return x => x.AllocatedHours > 0;
                case WorkOrderFilter.ReadyToStart:
                    // Accepted and not started yet.
                    return x => x.Objstate == JtExecutionInstanceStates.Accepted || x.Objstate == JtExecutionInstanceStates.Onroute
                                || x.Objstate == JtExecutionInstanceStates.Waitingatlocation;
                case WorkOrderFilter.NotReadyToStart:
                    // To be accepted before it can start.
                    return x => x.Objstate == JtExecutionInstanceStates.Assigned;
                case WorkOrderFilter.Deviated:
                {
                    // Put on hold, or ended without being completed.
                    var onHoldTaskSeqs = ctx.MobileWorkOrders.Where(m => m.OnHold == FndBoolean.True && m.TaskSeq != null).Select(m => m.TaskSeq.Value).ToArray();
                    // The on-hold task sequences are read into an array now, so the expression
                    // only tests membership. A visit matches when its own state is Incompleted or
                    // when any mobile work order on its task is on hold.
                    return x => x.Objstate == JtExecutionInstanceStates.Incompleted || onHoldTaskSeqs.Contains(x.TaskSeq);
                }
                case WorkOrderFilter.PriorityHigh:
                    // The tasks are loaded into memory before MapCategory is called, so the
                    // category mapping runs on each task row in C#. Tasks without a priority are
                    // dropped before the mapping.
                    return ForTasks(ctx.JtTasks.Where(t => t.PriorityId != null).ToArray()
                        .Where(t => _priorities.MapCategory(t.PriorityId) == PriorityCategory.High));
                case WorkOrderFilter.PriorityMedium:
                    return ForTasks(GetMediumPriorityTasks(ctx).ToArray());
                case WorkOrderFilter.PriorityLow:
                    return ForTasks(ctx.JtTasks.Where(t => t.PriorityId != null).ToArray()
                        .Where(t => _priorities.MapCategory(t.PriorityId) == PriorityCategory.Low));
                case WorkOrderFilter.PriorityNone:
                    return ForTasks(GetNoPriorityTasks(ctx).ToArray());
                case WorkOrderFilter.Assigned:
                    return x => x.Objstate == JtExecutionInstanceStates.Assigned;
                case WorkOrderFilter.Accepted:
                    return x => x.Objstate == JtExecutionInstanceStates.Accepted;
                case WorkOrderFilter.OnRoute:
                    return x => x.Objstate == JtExecutionInstanceStates.Onroute;
                case WorkOrderFilter.WaitingAtLocation:
                    return x => x.Objstate == JtExecutionInstanceStates.Waitingatlocation;
                case WorkOrderFilter.WorkStarted:
                    return x => x.Objstate == JtExecutionInstanceStates.Workstarted;
                case WorkOrderFilter.PendingCompletion:
                    return x => x.Objstate == JtExecutionInstanceStates.Pendingcompletion;
                case WorkOrderFilter.Completed:
                    return x => x.Objstate == JtExecutionInstanceStates.Completed;
                case WorkOrderFilter.InCompleted:
                    return x => x.Objstate == JtExecutionInstanceStates.Incompleted;
                case WorkOrderFilter.PreventiveMaintenance:
                {
                    var pmTaskSeqs = GetPMTaskSeqs(ctx).ToArray();
                    // Reactive below is the exact complement of this set. A visit whose task
                    // sequence is not collected here counts as reactive, even if no task row
                    // exists for it.
                    return x => pmTaskSeqs.Contains(x.TaskSeq);
                }
                case WorkOrderFilter.Reactive:
                {
                    var pmTaskSeqs = GetPMTaskSeqs(ctx).ToArray();
                    return x => !pmTaskSeqs.Contains(x.TaskSeq);
                }
                default:
                    // Pool tasks have no execution instance, and the other filters have no rule on
                    // the device (no data here tells a work/training or administration activity):
                    // they match nothing.
                    return x => false;
            }
        }

        /// <summary>
        /// Pool-task counterpart of the execution-instance filters, testing the task's PlannedStart
        /// and priority instead of a visit's state.
        /// </summary>
        private Expression<Func<JtTaskRow, bool>> ApplyFilter(PoolTaskFilter filter)
        {
            var today = DateTime.Today;
            var tomorrow = today.AddDays(1);
            var dayAfterTomorrow = today.AddDays(2);
            // The high and low priority ids are read once per call, before the switch, and
            // captured by the priority branches.
            var high = _priorities.High.ToArray();
            var low = _priorities.Low.ToArray();

            switch (filter)
            {
                case PoolTaskFilter.All:
                    return x => true;
                case PoolTaskFilter.Overdue:
                    // Tests only the planned start; unlike the visit Overdue filter, no state is
                    // checked.
                    return x => x.PlannedStart < today;
                case PoolTaskFilter.Today:
                    return x => x.PlannedStart >= today && x.PlannedStart < tomorrow;
                case PoolTaskFilter.Tomorrow:
                    return x => x.PlannedStart >= tomorrow && x.PlannedStart < dayAfterTomorrow;
                case PoolTaskFilter.Future:
                    // Begins where Tomorrow ends, so Tomorrow and Future share no task here.
                    return x => x.PlannedStart >= dayAfterTomorrow;
                case PoolTaskFilter.ScheduledStartInTheNextWeek:
                    return x => x.PlannedStart >= today && x.PlannedStart < today.AddDays(7);
                case PoolTaskFilter.ScheduledStartInTheNextTwoWeeks:
                    return x => x.PlannedStart >= today && x.PlannedStart < today.AddDays(14);
                case PoolTaskFilter.ScheduledStartInTheNextMonth:
                    // AddMonths clamps to the last day of the target month. For example, starting
                    // on the 31st of a month followed by a 30-day month, the window ends at the
                    // 30th.
                    return x => x.PlannedStart >= today && x.PlannedStart < today.AddMonths(1);
                case PoolTaskFilter.PriorityHigh:
                    return x => x.PriorityId != null && high.Contains(x.PriorityId);
                case PoolTaskFilter.PriorityMedium:
                    // Medium means a task has a priority that is in neither the high set nor the
                    // low set. GetMediumPriorityTasks uses the same rule for visits.
                    return x => x.PriorityId != null && !high.Contains(x.PriorityId) && !low.Contains(x.PriorityId);
                case PoolTaskFilter.PriorityLow:
                    return x => x.PriorityId != null && low.Contains(x.PriorityId);
                case PoolTaskFilter.PriorityNone:
                    return x => x.PriorityId == null;
                case PoolTaskFilter.PreventiveMaintenance:
                {
                    var pmTaskSeqs = GetPMTaskSeqs().ToArray();
                    return x => pmTaskSeqs.Contains(x.TaskSeq);
                }
                case PoolTaskFilter.Reactive:
                {
                    var pmTaskSeqs = GetPMTaskSeqs().ToArray();
                    return x => !pmTaskSeqs.Contains(x.TaskSeq);
                }
                default:
                    return x => false;
            }
        }

        /// <summary>
        /// The execution instances of the user's work orders whose task matches the given workflow
        /// configuration; with none given, those whose task matches no configuration.
        /// </summary>
        public IEnumerable<JtExecutionInstanceRow> FilterAllExecutionInstances(string userId, AppsDataContext ctx, long? workflowConfigSeq)
        {
            // Only the user's (TaskSeq, ExecutionInstanceSeq) pairs are loaded; rows without an
            // execution instance cannot match any visit.
            var userInstances = ctx.MobileWorkOrders.Where(x => x.UserId == userId && x.ExecutionInstanceSeq != null)
                .Select(x => new { x.TaskSeq, x.ExecutionInstanceSeq }).ToArray();
            var result = new List<JtExecutionInstanceRow>();
            foreach (var instance in ctx.GetExecutionInstanceBaseQuery().ToArray())
            {
                // A visit is kept only when both keys equal one of the user's pairs. Each visit
                // scans the whole pair array.
                if (!userInstances.Any(x => x.TaskSeq == instance.TaskSeq && x.ExecutionInstanceSeq == instance.ExecutionInstanceSeq))
                {
                    continue;
                }

                var task = ctx.GetTask(instance.TaskSeq);
                // With no task row, or no matching configuration, filter stays null.
                var filter = task == null ? null : WorkflowHelper.GetMatchingWorkflowConfigurationFilter(ctx, task);
                // The lifted comparison makes null equal null. For example, a visit with no
                // matching configuration is kept when workflowConfigSeq is null and skipped for
                // any given configuration, such as 5.
                if (filter?.ConfigurationSeq == workflowConfigSeq)
                {
                    result.Add(instance);
                }
            }

            return result;
        }

        private IQueryable<JtTaskRow> GetMediumPriorityTasks(AppsDataContext ctx)
        {
            var high = _priorities.High.ToArray();
            var low = _priorities.Low.ToArray();
            // Tasks are loaded before the membership tests, and AsQueryable wraps the in-memory
            // result, so nothing after this is sent back to the data source.
            return ctx.JtTasks.Where(t => t.PriorityId != null).ToArray()
                .Where(t => !high.Contains(t.PriorityId) && !low.Contains(t.PriorityId)).AsQueryable();
        }

        /// <summary>
        /// Tasks generated from a PM action, directly or through one of their steps.
        /// </summary>
        private IQueryable<long> GetPMTaskSeqs(AppsDataContext ctx)
        {
            // Union drops duplicates, so a task that comes from a PM action directly and also
            // through a step is listed once.
            return ctx.JtTasks.Where(t => t.SourceConnectionLuName == "PmAction").Select(t => t.TaskSeq).ToArray()
                .Union(GetPMTaskStepSeqs(ctx).ToArray()).AsQueryable();
        }

        private static Expression<Func<JtExecutionInstanceRow, bool>> ForTasks(IEnumerable<JtTaskRow> tasks)
        {
            // The sequences are copied into an array when the filter is built. Tasks added later
            // are not seen by the returned expression.
            var taskSeqs = tasks.Select(t => t.TaskSeq).ToArray();
            return x => taskSeqs.Contains(x.TaskSeq);
        }
    }
}
