/*
 * Shows the planned incoming stock lines of a single transport task, ordered by source location
 * number. LoadAsync stores a task id; each reload then fetches all planned incoming transport task
 * lines and keeps those with that id. Load takes an already grouped summary and stores the task id
 * of its first line, so later reloads stay on the same task. Both paths build the rows in
 * LoadPlannedIncomingStocksData, which reports the line matching the previous selection's part
 * number. The caller falls back to the first row.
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
    public class PlannedIncomingStockListData : ListData<PlannedIncomingTaskStockSummary>
    {
        public PlannedStockDetailFormData RelatedFormData { get; set; }

        public PlannedIncomingStockListData(IDataHandler dataHandler, IUiController uiController, IEventAggregator eventAggregator) : 
            base(uiController, eventAggregator)
        {
            _dataHandler = dataHandler;
            Items.Sort = DefaultSort;
        }

        private readonly IDataHandler _dataHandler;
        
        /// <summary>
        /// Written by both LoadAsync and Load; when it is null, OnUpdateAsync empties the list.
        /// </summary>
        private long? _transportTaskId;
        public Task LoadAsync(long? transportTaskId)
        {
            _transportTaskId = transportTaskId;
            return UpdateAsync();
        }

        public void Load(PlannedIncomingTransportTasksSummary selectedPlannedIncomingTransportTasksSummary)
        {
            // A null summary, or one without lines, leaves the id null.
            _transportTaskId = selectedPlannedIncomingTransportTasksSummary?.PlannedIncomingTasks?.FirstOrDefault()?.TransportTaskId;
            LoadPlannedIncomingStocks(selectedPlannedIncomingTransportTasksSummary);
        }

        protected override async Task OnUpdateAsync()
        {

            PlannedIncomingTaskStockSummary reselect = null;
            var dbResult = await _dataHandler.GetPlannedIncomingTransportTaskLinesAsync();
            if (dbResult != null && _transportTaskId != null)
            {
                var filteredItems = dbResult.Where(x => x.TransportTaskId == _transportTaskId.Value);
                
                if (filteredItems != null)
                {
                    // The filtered lines are wrapped in a new grouped summary so that reloads and
                    // Load share the same builder.
                    var summary = new PlannedIncomingTransportTasksSummary(filteredItems);
                    reselect = LoadPlannedIncomingStocksData(summary);
                }
            }
            else
            {
                // This branch clears only the items; the related form is cleared only when the
                // builder gets a null summary.
                Items?.Clear();
            }

            // Null when the list ends up empty.
            SelectedItem = reselect ?? Items.FirstOrDefault();
        }

        /// <summary>
        /// Load's path: builds the rows, then selects the match or the first row.
        /// </summary>
        private void LoadPlannedIncomingStocks(PlannedIncomingTransportTasksSummary selectedGroupedPlannedIncomingTask)
        {
            var reselect = LoadPlannedIncomingStocksData(selectedGroupedPlannedIncomingTask);
            SelectedItem = reselect ?? Items.FirstOrDefault();            
        }

        private PlannedIncomingTaskStockSummary LoadPlannedIncomingStocksData(PlannedIncomingTransportTasksSummary selectedGroupedPlannedIncomingTask)
        {
            PlannedIncomingTaskStockSummary reselect = null;
            if (selectedGroupedPlannedIncomingTask != null)
            {
                // The match key is PartNo, not a row id. If several lines share a part number, the
                // last one in loop order is reselected. For example, with lines A, B, A, the
                // second A wins.
                var previousRowNo = SelectedItem?.PlannedIncomingTask?.PartNo;
                using (Items.DeferRefresh())
                {
                    // Unlike the outgoing lists, there is no quantity filter here and every line
                    // is added.
                    Items.Clear();

                    foreach (var data in selectedGroupedPlannedIncomingTask.PlannedIncomingTasks)
                    {
                        var item = new PlannedIncomingTaskStockSummary(data);
                        Items.Add(item);

                        if (previousRowNo == data.PartNo)
                            reselect = item;
                    }
                }
            }
            else
            {
                Items?.Clear();
                // Clearing the form here means a Load with a null summary also resets the detail
                // view.
                RelatedFormData?.Clear();
            }

            return reselect;
        }

        private int DefaultSort(PlannedIncomingTaskStockSummary a, PlannedIncomingTaskStockSummary b)
        {
            // Orders by FromLocationNo; a null location sorts before any non-null one.
            return Comparer<string>.Default.Compare(a.PlannedIncomingTask.FromLocationNo, b.PlannedIncomingTask.FromLocationNo);
        }
    }
}
