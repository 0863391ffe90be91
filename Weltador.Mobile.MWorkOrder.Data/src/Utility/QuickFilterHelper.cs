/*
 * Builds the quick-filter groups for the work order list and the display texts for those groups.
 * MakeFilterGroups pairs timeline, work order type and priority filters into two-element groups
 * according to the chosen grouping type. MakeFilterDisplayTexts turns those groups, in the same
 * order, into localised labels. Both properties build a new list on every read, so a caller can
 * change a returned list without affecting later reads.
 */
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
    public static class QuickFilterHelper
    {
        /// <summary>
        /// The order here, Reactive then PreventiveMaintenance, sets the order of the type groups
        /// that MakeFilterGroups produces.
        /// </summary>
        public static List<WorkOrderFilter> WOTypeFilter
        {
			get
			{
                var workOrderFilterList = new List<WorkOrderFilter>();
                workOrderFilterList.Add(WorkOrderFilter.Reactive);
                workOrderFilterList.Add(WorkOrderFilter.PreventiveMaintenance);
                return workOrderFilterList;
			}
        }

        public static List<WorkOrderFilter> TimeLineFilters
        {
            get
            {
                var workOrderFilterList = new List<WorkOrderFilter>();
                workOrderFilterList.Add(WorkOrderFilter.Overdue);
                workOrderFilterList.Add(WorkOrderFilter.Today);
                workOrderFilterList.Add(WorkOrderFilter.Future);

                return workOrderFilterList;
            }
        }

        /// <summary>
        /// Each group holds a WorkOrderFilter first, then either a WorkOrderFilter or a
        /// MaintenancePriorityRow. With two priorities, Timeline_Priority gives 3 PriorityNone
        /// groups followed by 6 timeline/priority groups, 9 in all. Timeline_WorkOrderType always
        /// gives 2 × 3 = 6 groups, and WorkOrderType_Priority gives 2 + 2 × the priority count. Any
        /// other grouping type yields an empty list.
        /// </summary>
        public static List<List<object>> MakeFilterGroups(GroupingType selectedGroupingType, IEnumerable<MaintenancePriorityRow> priorities)
        {
            var filterGroups = new List<List<object>>();
            if (selectedGroupingType == GroupingType.Timeline_Priority)
            {
                foreach (var filter in TimeLineFilters)
                {
                    filterGroups.Add(new List<object> { filter, WorkOrderFilter.PriorityNone });
                }

                // Priority is the outer loop, so the three timeline groups for one priority sit
                // next to each other.
                foreach (var priority in priorities)
                {
                    foreach (var filter in TimeLineFilters)
                    {
                        filterGroups.Add(new List<object> { filter, priority });
                    }
                }
            }
            else if (selectedGroupingType == GroupingType.Timeline_WorkOrderType)
            {
                foreach (var woType in WOTypeFilter)
                {
                    foreach (var filter in TimeLineFilters)
                    {
                        filterGroups.Add(new List<object> { filter, woType });
                    }
                }
            }
            else if (selectedGroupingType == GroupingType.WorkOrderType_Priority)
            {
                foreach (var woType in WOTypeFilter)
                {
                    filterGroups.Add(new List<object> { woType, WorkOrderFilter.PriorityNone });
                }
                        
                foreach (var priority in priorities)
                {
                    foreach (var woType in WOTypeFilter)
                    {
                        filterGroups.Add(new List<object> { woType, priority });
                    }
                }
            }

            return filterGroups;
        }

        /// <summary>
        /// Returns one text list per group, in the same order as the groups. An element that is
        /// neither a WorkOrderFilter nor a MaintenancePriorityRow adds no text, so an inner list
        /// can be shorter than its group.
        /// </summary>
        public static List<List<string>> MakeFilterDisplayTexts(List<List<object>> groups)
        {
            var texts = new List<List<string>>();
            foreach (var group in groups)
            {
                var subTexts = new List<string>();
                foreach (var filter in group)
                {
                    if (filter is WorkOrderFilter)
                    {
                        subTexts.Add(((WorkOrderFilter)filter).FilterTitle());
                    }
                    var priority = filter as MaintenancePriorityRow;
                    if (priority != null)
                    {
						string colName = priority.PriorityId + "-" + priority.Description;
                        // A row with PriorityId "1" and Description "High" shows as "1-High". An
                        // empty or null PriorityId shows the localised no-priority text instead.
                        subTexts.Add(string.IsNullOrEmpty(priority.PriorityId) ? Resources.NoPriority : colName);
                    }
                }
                texts.Add(subTexts);
            }
            return texts;
        }
    }
}
