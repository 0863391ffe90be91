/*
 * Builds one summary per outgoing transport task by grouping all outgoing task lines from the data
 * handler by TransportTaskId. Groups with a TotalQuantity of zero or less are left out, and the
 * list is ordered by task id. After each reload the previous task is found again by the row id of
 * its OutgoingTransportTask, otherwise the first task is selected.
 */
using System.Collections.Generic;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using WelriVio.Framework.UI.Lists;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Prism.Events;
using WelriVio.Framework.UI;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.InventoryDetails
{
    public class OutgoingTaskListData : ListData<OutgoingTransportTaskSummary>
    {
        public OutgoingTaskListData(IDataHandler dataHandler, IUiController uiController, IEventAggregator eventAggregator) : 
            base(uiController, eventAggregator)
        {
            _dataHandler = dataHandler;
            Items.Sort = DefaultSort;
        }

        public bool UpdatingList { get; private set; }

        private readonly IDataHandler _dataHandler;

        public Task LoadAsync()
        {
            return UpdateAsync();
        }

        protected override async Task OnUpdateAsync()
        {
            UpdatingList = true;

            var dbResult = await _dataHandler.GetOutgoingTransportTasksAsync();

            // Captured after the fetch but before Items.Clear, while the old selection is still
            // set.
            var previousRowId = SelectedItem?.OutgoingTransportTask?.RowId;
            OutgoingTransportTaskSummary reselect = null;
            if (dbResult != null)
            {
                using (Items.DeferRefresh())
                {
                    // The grouping is deferred and runs in the foreach below. Lines with task ids
                    // 7, 7 and 9 give two summaries: one built from both lines of task 7 and one
                    // from task 9.
                    var newSelect = dbResult.OutgoingTasks.GroupBy(x => x.TransportTaskId, (transportTaskId, groupedTT) => new OutgoingTransportTaskSummary(groupedTT));

                    if (newSelect != null)
                    {
                        Items.Clear();
                        foreach (var item in newSelect )
                        {
                            // Only groups whose summed quantity is positive are shown and can be
                            // reselected.
                            if (item.TotalQuantity > 0)
                            {
                                Items.Add(item);

                                if (previousRowId == item.OutgoingTransportTask?.RowId)
                                {
                                    reselect = item;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                Items.Clear();
            }

            // The flag is cleared before SelectedItem is assigned, so the selection change happens
            // with UpdatingList false.
            UpdatingList = false;
            // Uses the reselected summary, else the first item in sort order, or null for an empty
            // list.
            SelectedItem = reselect ?? Items.FirstOrDefault();
        }

        private int DefaultSort(OutgoingTransportTaskSummary a, OutgoingTransportTaskSummary b)
        {
            return Comparer<long>.Default.Compare(a.OutgoingTransportTask.TransportTaskId, b.OutgoingTransportTask.TransportTaskId);
        }
    }
}
