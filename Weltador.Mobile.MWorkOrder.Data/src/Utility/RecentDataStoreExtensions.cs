/*
 * Maps recent-history strings from RecentDataStore to work tasks and task objects, and saves
 * entries in two formats. One format is a bare execution instance sequence; the other joins a task
 * sequence and an instance sequence with '^'. Both readers walk the stored entries in saved order
 * and keep that order in their result. Each reader returns null when the history or the candidate
 * list is empty. Both formats share one list, so each reader skips entries in the other format.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
    using Models;
    using System.Linq;
    using System.Collections.Generic;
    using WelriVio.Utility;
    using System;

    /// <summary>
    /// RecentDataStore extensions specific to MWO concepts
    /// </summary>
    public static class RecentDataStoreExtensions
    {
        /// <summary>
        /// Separates task and instance sequence inside one entry; it must differ from the store's
        /// '|' list delimiter.
        /// </summary>
        private const char EiKeyDelimiter = '^';

        /// <summary>
        /// Gets work order history based on given <see cref="WorkTask"/>.
        /// </summary>
        /// <returns></returns>
        public static WorkTask[] GetWorkOrderHistory(this RecentDataStore rds, IEnumerable<WorkTask> workOrders)
        {
            var recentIds = rds.GetRecentHistoryData();
            if (recentIds != null && recentIds.Any() && workOrders != null && workOrders.Any())
            {
                // Prefilters candidates by a string match on the instance sequence before the
                // ordered pass.
                var possibleRecents = workOrders.Where(x => recentIds.Contains(x.JtExecutionInstance.ExecutionInstanceSeq.ToString())).ToList();
                // Reorder items, since their sort order is lost
                var recentItems = new List<WorkTask>();

                // Iterating the saved ids, not the candidates, restores the saved order.
                foreach (var item in recentIds)
                {
                    double itemSeq;
                    // Entries that do not parse as numbers are skipped, for example task and
                    // instance keys saved by the other save method.
                    if (!double.TryParse(item, out itemSeq))
                    {
                        continue;
                    }
                    foreach (var recentItem in possibleRecents)
                    {
                        if (itemSeq == recentItem.JtExecutionInstance.ExecutionInstanceSeq)
                        {
                            recentItems.Add(recentItem);
                            // Only the first task matching an id is taken.
                            break;
                        }
                    }
                }

                return recentItems.ToArray();
            }
            return null;
        }
        /// <summary>
        /// Add given workorder to our recent history.
        /// </summary>
        public static void SaveWorkOrderToHistory(this RecentDataStore rds, double itemId)
        {
            // Saved as a bare number so GetWorkOrderHistory can parse it back.
            rds.AddToRecentHistoryData(new List<string> { itemId.ToString() });
        }

        public static IEnumerable<TaskObject> GetExecutionInstanceHistory(this RecentDataStore rds, IEnumerable<TaskObject> executionInstances)
        {
            var recentByKeys = rds.GetRecentHistoryData();
            if (recentByKeys != null && recentByKeys.Any() && executionInstances != null && executionInstances.Any())
            {
                var recentItems = new List<TaskObject>();

                foreach (var item in recentByKeys)
                {
                    // Entry "12^34" splits into "12" and "34"; a bare number gives one part and is
                    // skipped.
                    var recentEIKeys = item.Split(EiKeyDelimiter);
                    // Safe check
                    if (recentEIKeys.Length == 2)
                    {
                        foreach (var currentItem in executionInstances.Where(x => recentEIKeys[0] == x.WorkTask.TaskSeq.ToString() && recentEIKeys[1] == x.WorkTask.JtExecutionInstance.ExecutionInstanceSeq.ToString()).ToList())
                        {
                            // After the string match, both parts are also compared as numbers
                            // before the object is accepted.
                            if (System.Convert.ToDouble(recentEIKeys[0]) == currentItem.WorkTask.TaskSeq &&
                                System.Convert.ToDouble(recentEIKeys[1]) == currentItem.WorkTask.JtExecutionInstance.ExecutionInstanceSeq)
                            {
                                recentItems.Add(currentItem);
                                // Only the first matching object per entry is added.
                                break;
                            }

                        }
                    }
                }

                return recentItems.ToArray();
            }
            return null;
        }

        public static void SaveExecutionInstanceToHistory(this RecentDataStore rds, WorkTask wt)
        {
            rds.SaveExecutionInstanceToHistory(wt.TaskSeq, wt.JtExecutionInstance.ExecutionInstanceSeq);
        }

        public static void SaveExecutionInstanceToHistory(this RecentDataStore rds, TaskObject to)
        {
            rds.SaveExecutionInstanceToHistory(to.WorkTask.TaskSeq, to.WorkTask.JtExecutionInstance.ExecutionInstanceSeq);
        }

        public static void SaveExecutionInstanceToHistory(this RecentDataStore rds, double taskSeq, double eiSeq)
        {
            // Task sequence 12 and instance sequence 34 produce "12^34".
            var historyItem = string.Format("{0}{1}{2}", taskSeq, EiKeyDelimiter, eiSeq);
            rds.AddToRecentHistoryData(new List<string> { historyItem.ToString() });
        }
    }
}
