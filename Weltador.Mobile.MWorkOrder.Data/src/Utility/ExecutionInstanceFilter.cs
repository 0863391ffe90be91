/*
 * Maps grouping types to localised labels, and tests work-order and pool-task filters against rows
 * from an application data context. ExecutionInstanceFilter opens that context when constructed
 * and replaces it on each Refresh, and every query and count reads it. A check on a single row
 * wraps the row in a one-element queryable, so the same filter expression serves both database
 * queries and in-memory checks. Quick filters come from the enabled home-configuration options,
 * sorted, each paired with its label, category and match count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using System.Linq.Expressions;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.Data.Utility

{
    public static class GroupingTypeExtensions
    {
        public static string ToLocalisedString(this GroupingType groupingType)
        {
            switch (groupingType)
            {
                case GroupingType.Timeline_Priority:
                    return Resources.Timeline_Priority;
                case GroupingType.Timeline_WorkOrderType:
                    return Resources.Timeline_WorkOrderType;
                case GroupingType.WorkOrderType_Priority:
                    return Resources.WorkOrderType_Priority;
                default:
                    // Any grouping type without a resource string falls back to its enum
                    // identifier.
                    return groupingType.ToString();
            }
        }
    }
}

namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
    /// <summary>
    /// Pairs a filter with its display title, category and the number of rows it matches.
    /// </summary>
    public struct FilterHolder
    {
        public WorkOrderFilter Filter { get; set; }
        public string Title { get; set; }
        public string Category { get; set; }
        public int Count { get; set; }
    }

    public partial class ExecutionInstanceFilter : IExecutionInstanceFilter
    {
        private readonly IAppsDataContextProvider _dataContextProvider;
        private readonly IPriorities _priorities;

        /// <summary>
        /// Shared by every query method and replaced on each Refresh.
        /// </summary>
        private AppsDataContext _ctx;

        public ExecutionInstanceFilter(IAppsDataContextProvider dataContextProvider, IPriorities priorities)
        {
            _dataContextProvider = dataContextProvider;
            _priorities = priorities;

            // Must run before any other member, since all of them read the context.
            Refresh();
        }

        public void Refresh()
        {
            _ctx = _dataContextProvider.CreateDataContext();
        }

        public bool IsPMTask(JtExecutionInstanceRow row)
        {
            // Any on the one-element queryable is true only when this row satisfies the
            // preventive-maintenance expression.
            return new[] { row }.AsQueryable().Any(ApplyFilter(WorkOrderFilter.PreventiveMaintenance));
        }

        public IEnumerable<FilterHolder> GetAvailableQuickFilters()
        {
                // The pool filter is counted from pool tasks, a different row type, rather than
                // from execution instances.
                var poolTaskCount = _ctx.GetPoolTasks().Count();
                var jtExectionInstances = _ctx.GetExecutionInstanceBaseQuery();
                var availableWorkOrderFilters = GetAvailableWorkOrderFilters(_ctx);
                // Select is deferred, so each non-pool count query runs when the caller enumerates
                // the result, and again on every further enumeration.
                return availableWorkOrderFilters.Select(
                    currentFilter => new FilterHolder
                    {
                        Filter = currentFilter,
                        Category = currentFilter.CategoryLabel(),
                        Title = currentFilter.ToLocalisedString(),
                        Count = currentFilter == WorkOrderFilter.Pool ? poolTaskCount : jtExectionInstances.Where(ApplyFilter(_ctx, currentFilter)).Count()
                    });
        }

        public bool Apply(JtExecutionInstanceRow row, WorkOrderFilter filter)
        {
            return new[] { row }.AsQueryable().Any(ApplyFilter(filter));
        }

        public bool Apply(JtTaskRow row, PoolTaskFilter filter)
        {
            return new[] { row }.AsQueryable().Any(ApplyFilter(filter));
        }


        private IQueryable<JtTaskRow> GetNoPriorityTasks()
        {
            return GetNoPriorityTasks(_ctx);
        }

        private IQueryable<JtTaskRow> GetNoPriorityTasks(AppsDataContext ctx)
        {
            // A null PriorityId is what counts as having no priority.
            return ctx.JtTasks.Where(i => i.PriorityId == null);
        }

        private IQueryable<JtTaskRow> GetMediumPriorityTasks()
        {
            return GetMediumPriorityTasks(_ctx);
        }

        private IQueryable<long> GetPMTaskSeqs()
        {
            return GetPMTaskSeqs(_ctx);
        }

        private IQueryable<long> GetPMTaskStepSeqs()
        {
            return GetPMTaskStepSeqs(_ctx);
        }

        private IQueryable<long> GetPMTaskStepSeqs(AppsDataContext ctx)
        {
            var tasks = ctx.JtTasks.Where(i => i.SourceConnectionLuName == null);
            var taskSteps = _ctx.JtTaskSteps;

            // Joins tasks with no source connection to their steps on TaskSeq and keeps steps
            // sourced from "PmAction". A task with several such steps yields its sequence once per
            // step.
            return tasks.Join(taskSteps, task => task.TaskSeq, taskStep => taskStep.TaskSeq,
                              (task, taskStep) => new { JtTaskRow = task, JtTaskStepRow = taskStep }).Where(
                                  i => i.JtTaskStepRow.SourceConnectionLuName == "PmAction").Select(
                                      i => i.JtTaskRow.TaskSeq);
        }

        private IEnumerable<WorkOrderFilter> GetAvailableWorkOrderFilters(AppsDataContext ctx)
        {
            return
                ctx.MobileHomeConfTypeOptions.Where(i => i.UsedInApplication == FndBoolean.True).ToArray().OrderBy(i=>!i.OptOrder.HasValue).ThenBy(
                    i2=> i2.OptOrder).Select(
                    x => x.Id.FromStringValue()).Where(i => i != null).Select(i => i.Value);
        }

        private Expression<Func<JtExecutionInstanceRow, bool>> ApplyFilter(WorkOrderFilter filter)
        {
            return ApplyFilter(_ctx, filter);
        }
    }

}
