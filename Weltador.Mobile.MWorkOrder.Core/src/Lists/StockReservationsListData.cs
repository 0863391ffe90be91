/*
 * Lists the material allocations for one contract and part number, sorted by ascending RowId.
 * OnUpdateAsync remembers the RowId of the selected allocation before reloading and selects the
 * reloaded item with the same RowId, or clears the selection if none matches.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using WelriVio.UI.Summaries;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Lists
{
    public class StockReservationsListData : ListData<MaterialAllocationSummary>
    {
        private string _contract;
        private string _partNo;

        private readonly IDataHandler _data;

        public StockReservationsListData(IDataHandler data, IUiController uiController, IEventAggregator eventAggregator) : base(uiController, eventAggregator)
        {
            _data = data;

            // Sets the sort rule once, so every later rebuild is ordered by RowId.
            Items.Sort = DefaultSort;
        }

        public Task LoadAsync(string contract, string partNo)
        {
            _contract = contract;
            _partNo = partNo;
            return UpdateAsync();
        }

        protected override async Task OnUpdateAsync()
        {
            // Stays null when nothing is selected; comparing a RowId with a null long? is false,
            // so no item gets reselected.
            long? previousRowId = null;
            if (SelectedItem != null)
                previousRowId = SelectedItem.Allocation.RowId;

            if (_contract != null && _partNo != null)
            {
                IEnumerable<MaintMaterialAllocationRow> maintMaterialAllocationRows = await _data.GetMaterialAllocationsAsync(_contract, _partNo);
                MaterialAllocationSummary selectedItem = null;
                using (Items.DeferRefresh())
                {
                    Items.Clear();

                    foreach (MaintMaterialAllocationRow row in maintMaterialAllocationRows)
                    {
                        var item = new MaterialAllocationSummary(row);
                        Items.Add(item);
                        // If several rows share the RowId, the last one added becomes the
                        // selection.
                        if (item.Allocation.RowId == previousRowId)
                            selectedItem = item;
                    }
                }
                // Assigned after the deferred refresh ends, so the selection refers to the rebuilt
                // list.
                SelectedItem = selectedItem;
            }
            else
                Items.Clear();
        }

        private int DefaultSort(MaterialAllocationSummary a, MaterialAllocationSummary b)
        {
            return Comparer<long>.Default.Compare(a.Allocation.RowId, b.Allocation.RowId);
        }
    }
}
