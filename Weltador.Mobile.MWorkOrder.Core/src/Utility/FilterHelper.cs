/*
 * Builds list filters for execution-instance and pool-task summaries. Each one is tagged with its
 * filter enum, and every filter except All delegates matching to an IExecutionInstanceFilter taken
 * from the Resolver. It also turns a mixed selection of filter values and priority rows into
 * navigation parameters, and maps a priority rank to a display color.
 */
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Localisation;
using WelriVio.Framework;
using WelriVio.UI.Filters;
using WelriVio.Utility;
using DataResources = Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources;

namespace Weltador.Mobile.MWorkOrder.Core.Utility
{
    public static class FilterHelper
    {
        /// <summary>
        /// All gets a filter with no predicate; every other value gets its localised name and a
        /// predicate that applies the resolved filter to the summary's row.
        /// </summary>
        public static Filter<ExecutionInstanceSummary> CreateFilter(WorkOrderFilter filterType)
        {
            if (filterType == WorkOrderFilter.All)
                return new Filter<ExecutionInstanceSummary>(DataResources.All)
                {
                    Tag = filterType
                };

            // The filter instance is resolved once per call and captured by the predicate's
            // closure.
            var eiFilter = Resolver.Resolve<IExecutionInstanceFilter>();

            return new Filter<ExecutionInstanceSummary>(filterType.ToLocalisedString(), x => eiFilter.Apply(x.ExecutionInstanceRow, filterType))
            {
                Tag = filterType
            };
        }

        public static Filter<PoolTaskSummary> CreateFilter(PoolTaskFilter filterType)
        {
            if (filterType == PoolTaskFilter.All)
                return new Filter<PoolTaskSummary>(DataResources.All)
                {
                    Tag = filterType
                };

            var eiFilter = Resolver.Resolve<IExecutionInstanceFilter>();

            return new Filter<PoolTaskSummary>(filterType.ToLocalisedString(), x => eiFilter.Apply(x.JtTask, filterType))
            {
                Tag = filterType
            };
        }

        /// <summary>
        /// For example, a filter value, a priority row with an empty id and a row with id "A" give
        /// the filters [value, PriorityNone] and the priority "A". If several rows carry ids, the
        /// last one wins, and items of any other type are ignored.
        /// </summary>
        public static ExecutionInstancesNavParam MakeEiNavParam(IEnumerable<object> items)
        {
            var filtersFromSource = new List<WorkOrderFilter>();
            string priorityId = null;

            foreach (var item in items)
            {
                // A boxed WorkOrderFilter unboxes through the nullable type; any other item yields
                // null.
                var filter = item as WorkOrderFilter?;
                if (filter != null)
                {
                    filtersFromSource.Add(filter.Value);
                }
                else
                {
                    var source = item as MaintenancePriorityRow;
                    if (source != null)
                    {
                        if (string.IsNullOrEmpty(source.PriorityId))
                            filtersFromSource.Add(WorkOrderFilter.PriorityNone);        
                        else
                            priorityId = source.PriorityId;
                    }
                }
            }

            // Without any filter the parameter is built from the priority alone, which may be
            // null.
            return filtersFromSource.Count > 0
                ? ExecutionInstancesNavParam.FromFiltersWithPriority(filtersFromSource.ToArray(), priorityId)
                : ExecutionInstancesNavParam.FromPriority(priorityId);
        }

        /// <summary>
        /// Ranks 1 to 5 each map to a fixed color, and any other value, including 0 or a negative
        /// number, gets the default color.
        /// </summary>
        public static UmaColor GetRankColor(int priority)
        {
            switch (priority)
            {
                case 1:
                    return UmaColor.FromArgb(255, 183, 3, 107);
                case 2:
                    return UmaColor.FromArgb(255, 255, 165, 0);
                case 3:
                    return UmaColor.FromArgb(255, 139, 181, 2);
                case 4:
                    return UmaColor.FromArgb(255, 1, 128, 181);
                case 5:
                    return UmaColor.FromArgb(255, 229, 53, 39);
                default:
                    return UmaColor.FromArgb(102, 204, 204, 204);
            }
        }
    }
}
