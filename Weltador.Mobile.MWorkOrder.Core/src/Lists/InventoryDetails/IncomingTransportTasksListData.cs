/*
 * Builds one summary for each incoming source location by grouping all inventory-in-transit rows
 * by Source, ordered by Source. Each update fetches the incoming stocks again, rebuilds Items in
 * one deferred refresh and keeps only groups with a positive total quantity. It then restores the
 * previous selection by RowId or selects the first group.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.InventoryDetails
{
    public class IncomingTransportTasksListData : ListData<IncomingTransportTaskSummary>
    {
        private readonly IDataHandler _data;
        public bool UpdatingList { get; private set; }

        public IncomingTransportTasksListData(IDataHandler data, IUiController uiController, IEventAggregator eventAggregator)
            : base(uiController, eventAggregator)
        {
            _data = data;
            Items.Sort = DefaultSort;
        }

        public Task LoadAsync()
        {
            return UpdateAsync();
        }

        /// <summary>
        /// The selected RowId is read before the rebuild, because the new summary objects replace
        /// the old ones.
        /// </summary>
        protected override async Task OnUpdateAsync()
        {
            UpdatingList = true;
            var incomingTransportTasksRow = (await _data.GetIncomingStocksAsync())?.InventoriesInTransit;
            long? previousRowId = SelectedItem?.IncomingTransportTask?.RowId;
            IncomingTransportTaskSummary restoredItem = null;

            if (incomingTransportTasksRow != null)
            {
                using (Items.DeferRefresh())
                {
                    // One summary per distinct Source. For example, rows with sources A, A and B
                    // give two summaries, and the first one holds both A rows.
                    var defaultViewableIncomingTransportTasks = from i in incomingTransportTasksRow
                                                                group i by i.Source into groupedIncomingTransportTasks
                                                                select new IncomingTransportTaskSummary(groupedIncomingTransportTasks);

                    Items.Clear();

                    foreach (var viewableIncomingTransportTask in defaultViewableIncomingTransportTasks)
                    {
                        // Groups whose total quantity is zero or less are left out of the list.
                        if (viewableIncomingTransportTask.TotalQuantity > 0)
                        {
                            Items.Add(viewableIncomingTransportTask);

                            // Matching is done on the RowId the summary exposes as its
                            // IncomingTransportTask, so the selection survives only if that same
                            // row still represents the group.
                            if (previousRowId.HasValue && previousRowId == viewableIncomingTransportTask.IncomingTransportTask?.RowId)
                            {
                                restoredItem = viewableIncomingTransportTask;
                            }
                        }
                    }
                }
            }
            else
            {
                Items.Clear();
            }

            // The flag is cleared before the selection is set, so anything reacting to the new
            // SelectedItem sees the list as no longer updating.
            UpdatingList = false;
            SelectedItem = restoredItem ?? Items.FirstOrDefault();
        }

        /// <summary>
        /// Orders groups by their Source; Comparer&lt;string&gt;.Default puts a null Source first.
        /// </summary>
        private int DefaultSort(IncomingTransportTaskSummary a, IncomingTransportTaskSummary b)
        {
            return Comparer<string>.Default.Compare(a.IncomingTransportTask.Source, b.IncomingTransportTask.Source);
        }
    }
}
