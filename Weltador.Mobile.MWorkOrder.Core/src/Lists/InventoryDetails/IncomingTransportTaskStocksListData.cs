/*
 * Shows the stock rows of incoming transport tasks for one source location, ordered by LocationNo.
 * Rows come either from LoadAsync, which stores the source and fetches all incoming stocks, or
 * from Load, which takes rows already held by a transport-task summary. Both paths go through the
 * same rebuild. The rebuild keeps only rows with a positive quantity in transit, clears the
 * related form and tries to keep the previous selection by RowId.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.InventoryDetails
{
    public class IncomingTransportTaskStocksListData : ListData<IncomingTransportTaskStockSummary>
    {
        private readonly IDataHandler _data;
        /// <summary>
        /// Source location used by OnUpdateAsync; while it is null or empty, an update loads no
        /// rows.
        /// </summary>
        private string _source;

        public IncomingStockDetailFormData RelatedFormData { get; set; }
        /// <summary>
        /// True while Items is being rebuilt, so observers can tell a reload from a change the user
        /// made.
        /// </summary>
        public bool UpdatingList { get; protected set; }

        public IncomingTransportTaskStocksListData(IDataHandler data, IUiController uiController, IEventAggregator eventAggregator)
            : base(uiController, eventAggregator)
        {
            _data = data;
            // Sorts by LocationNo through Comparer<string>.Default, which puts null locations
            // first and does not throw on them.
            Items.Sort = DefaultSort;
        }

        /// <summary>
        /// The source must be stored before UpdateAsync runs, because OnUpdateAsync reads it to
        /// filter the rows.
        /// </summary>
        public Task LoadAsync(string source)
        {
            _source = source;
            return UpdateAsync();
        }

        /// <summary>
        /// Synchronous path with no fetch: it reuses the rows already grouped in the given summary,
        /// and a null summary only clears the related form.
        /// </summary>
        public void Load(IncomingTransportTaskSummary selectedIncomingTransportTask)
        {
            var selectedIncomingTransportTasks = selectedIncomingTransportTask?.IncomingTransportTasks;
            LoadSelectedIncomingTransportTaskStockList(selectedIncomingTransportTasks);
        }

        protected override async Task OnUpdateAsync()
        {
            UpdatingList = true;
            var data = await _data.GetIncomingStocksAsync();
            if (data != null && !string.IsNullOrEmpty(_source))
            {
                RelatedFormData?.Clear();
                var incomingTransportTask = new IncomingTransportTaskSummary(data.InventoriesInTransit);
                // Of all rows in transit, only those whose Source equals the stored source are
                // kept.
                var incomingTransitTaskRows = incomingTransportTask.IncomingTransportTasks.Where(x => x.Source == _source);
                LoadSelectedIncomingTransportTaskStockList(incomingTransitTaskRows);
            }
            else
            {
                RelatedFormData?.Clear();
            }
            UpdatingList = false;
        }

        private void LoadSelectedIncomingTransportTaskStockList(IEnumerable<InventoryInTransitRow> incomingTransportTasks)
        {
            UpdatingList = true;
            if (incomingTransportTasks != null)
            {
                RelatedFormData?.Clear();
                // The selected RowId is captured before Items is cleared, because the rebuild
                // makes new summary objects and the old selection reference no longer matches any
                // of them.
                long? previousRowId = SelectedItem?.IncomingStock.RowId;
                IncomingTransportTaskStockSummary restoredItem = null;

                using (Items.DeferRefresh())
                {
                    Items.Clear();

                    foreach (var incomingStockRow in incomingTransportTasks)
                    {
                        var summaryItem = new IncomingTransportTaskStockSummary(incomingStockRow);
                        // Rows with zero or negative quantity in transit are skipped, so they can
                        // be neither shown nor restored as the selection.
                        if (summaryItem.IncomingStock.QtyInTransit > 0)
                        {
                            Items.Add(summaryItem);

                            if (previousRowId.HasValue && previousRowId == incomingStockRow.RowId)
                            {
                                restoredItem = summaryItem;
                            }
                        }
                    }
                }
                // Falls back to the first item when the old row is gone; with no items left, the
                // selection becomes null.
                SelectedItem = restoredItem ?? Items?.FirstOrDefault();
            }
            else
            {
                RelatedFormData?.Clear();
            }
            UpdatingList = false;
        }

        private int DefaultSort(IncomingTransportTaskStockSummary a, IncomingTransportTaskStockSummary b)
        {
            return Comparer<string>.Default.Compare(a.IncomingStock.LocationNo, b.IncomingStock.LocationNo);
        }
    }
}
