/*
 * Lists planned incoming transport tasks, one summary per TransportTaskId, built by grouping all
 * planned incoming task lines from the data handler. Each reload remembers the row id of the
 * selected summary's PlannedIncomingTask, rebuilds the list and selects the matching summary or
 * else the first. UpdatingList is true during the rebuild and false again before the selection is
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Lists;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Prism.Events;
using WelriVio.Framework.UI;
using Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Core.Forms;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.InventoryDetails
{
    public class PlannedIncomingTaskListData : ListData<PlannedIncomingTransportTasksSummary>
    {
        public PlannedIncomingTaskListData(IDataHandler dataHandler, IUiController uiController, IEventAggregator eventAggregator) : 
            base(uiController, eventAggregator)
        {
            _dataHandler = dataHandler;
            Items.Sort = DefaultSort;
        }

        public PlannedStockDetailFormData RelatedFormData { get; set; }

        /// <summary>
        /// True from the start of OnUpdateAsync until just before the new selection is set.
        /// </summary>
        public bool UpdatingList { get; private set; }

        private readonly IDataHandler _dataHandler;

        public Task LoadAsync()
        {
            return UpdateAsync();
        }

        protected override async Task OnUpdateAsync()
        {
            UpdatingList = true;

            PlannedIncomingTransportTasksSummary reselect = null;
            var dbResult = await _dataHandler.GetPlannedIncomingTransportTaskLinesAsync();
            if (dbResult != null)
            {
                // Read before Items.Clear; it identifies the old selection by the row id of the
                // PlannedIncomingTask its summary exposes.
                var previousRowId = SelectedItem?.PlannedIncomingTask?.RowId;
                // Deferred grouping: lines for tasks 3, 3 and 5 produce two summaries, one
                // wrapping both task-3 lines.
                var newSelect = dbResult.GroupBy(x => x.TransportTaskId, (transportTaskId, groupedTT) => new PlannedIncomingTransportTasksSummary(groupedTT));

                if (newSelect != null)
                {
                    using (Items.DeferRefresh())
                    {
                        Items.Clear();

                        foreach (var item in newSelect )
                        {
                            // No quantity filter here, so every task group is added.
                            Items.Add(item);

                            // A summary matches only when its PlannedIncomingTask has the same row
                            // id as before.
                            if (previousRowId == item.PlannedIncomingTask.RowId)
                            {
                                reselect = item;
                            }
                        }
                    }
                }
            }
            else
            {
                Items.Clear();
            }

            // Cleared before the assignment below, so the selection change is seen with
            // UpdatingList false.
            UpdatingList = false;
            SelectedItem = reselect ?? Items.FirstOrDefault();
        }

        private int DefaultSort(PlannedIncomingTransportTasksSummary a, PlannedIncomingTransportTasksSummary b)
        {
            // Orders tasks by ascending TransportTaskId.
            return Comparer<long>.Default.Compare(a.PlannedIncomingTask.TransportTaskId, b.PlannedIncomingTask.TransportTaskId);
        }
    }
}
