/*
 * Lists the stock lines of one outgoing transport task, ordered by transport task id. There are
 * two ways in. LoadAsync stores a task id, fetches every outgoing task line from the data handler
 * and keeps those with that id. Load takes lines already held by an OutgoingTransportTaskSummary.
 * Both feed LoadSelectedOutgoingTaskStockList, which drops lines with non-positive quantity,
 * clears the related form and reselects the previous line by row id, else the first line.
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
using WelriVio.Framework;
using System.ComponentModel.DataAnnotations;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.InventoryDetails
{
    public class OutgoingStockListData : ListData<OutgoingTransportTaskStockSummary>
    {
        public OutgoingStockDetailFormData RelatedFormData { get; set; }

        public OutgoingStockListData(IDataHandler dataHandler, IUiController uiController, IEventAggregator eventAggregator) : 
            base(uiController, eventAggregator)
        {
            _dataHandler = dataHandler;
            Items.Sort = DefaultSort;
        }

        /// <summary>
        /// True from the start to the end of each rebuild in OnUpdateAsync and
        /// LoadSelectedOutgoingTaskStockList, false otherwise.
        /// </summary>
        public bool UpdatingList { get; private set; }

        /// <summary>
        /// Filter for OutgoingTransportTasks. It is set only by LoadAsync, so a reload made while
        /// it is null empties the list and clears the selection.
        /// </summary>
        private long? _transportTaskId;
        private readonly IDataHandler _dataHandler;
        private OutgoingTransportTaskSummary _selectedOutgoingTask;
        public Task LoadAsync(long? transportTaskId)
        {
            _transportTaskId = transportTaskId;
            return UpdateAsync();
        }
        /// <summary>
        /// Load leaves _transportTaskId alone, so a later UpdateAsync filters by whatever id
        /// LoadAsync stored last.
        /// </summary>
        public void Load(OutgoingTransportTaskSummary selectedOutgoingTask)
        {
            _selectedOutgoingTask = selectedOutgoingTask;
            LoadSelectedOutgoingTaskStockList(selectedOutgoingTask?.OutgoingTransportTasks);
        }

        protected override async Task OnUpdateAsync()
        {
            UpdatingList = true;

            var dbResult = await _dataHandler.GetOutgoingTransportTasksAsync();
            // A rebuild needs both a fetched result and a stored task id; otherwise the list and
            // selection are cleared.
            if (dbResult != null && _transportTaskId != null)
            {
                var filteredItems = dbResult.OutgoingTasks.Where(x => x.TransportTaskId == _transportTaskId.Value);

                // The nested call sets UpdatingList to false itself before returning, so the flag
                // is already false on this path.
                LoadSelectedOutgoingTaskStockList(filteredItems);
            }
            else
            {
                Items.Clear();
                SelectedItem = null;
            }

            UpdatingList = false;
        }

        private void LoadSelectedOutgoingTaskStockList(IEnumerable<OutgoingTransportTaskLineRow> outgoingTransportTasks)
        {
            UpdatingList = true;

            if (outgoingTransportTasks != null)
            {
                OutgoingTransportTaskStockSummary reselect = null;
                // The related form is cleared on every non-null rebuild, even when the same line
                // ends up reselected.
                RelatedFormData?.Clear();
                // The row id is read before Items.Clear, while the old selection still exists.
                long? previousRowId = SelectedItem?.OutgoingTransportTask?.RowId;
                using (Items.DeferRefresh())
                {
                    Items.Clear();
                    foreach (var data in outgoingTransportTasks)
                    {
                        var item = new OutgoingTransportTaskStockSummary(data);
                        if (item.OutgoingTransportTask.Quantity > 0)
                        {
                            Items.Add(item);
                            // The null check keeps a missing previous selection from matching. For
                            // example, with previous row 42, the rebuilt line with RowId 42 is
                            // reselected if its Quantity is above 0. If its Quantity dropped to 0,
                            // it is not added and the first item is chosen.
                            if (previousRowId != null && previousRowId == data.RowId)
                            {
                                reselect = item;
                            }
                        }
                    }
                }
                // Falls back to the first item in sort order, or null when every line was filtered
                // out.
                SelectedItem = reselect ?? Items.FirstOrDefault();
            }
            else
            {
                SelectedItem = null;
                // In this null-input branch the selection is cleared before the items and the
                // related form.
                Items?.Clear();
                RelatedFormData?.Clear();
            }

            UpdatingList = false;
        }

        private int DefaultSort(OutgoingTransportTaskStockSummary a, OutgoingTransportTaskStockSummary b)
        {
            return Comparer<long>.Default.Compare(a.OutgoingTransportTask.TransportTaskId, b.OutgoingTransportTask.TransportTaskId);
        }
    }
}
