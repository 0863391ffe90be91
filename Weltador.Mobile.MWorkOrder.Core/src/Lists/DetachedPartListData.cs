/*
 * Fills a list of detached spare part summaries for one spare id and contract, fetched through the
 * data handler. LoadData stores both keys and then reloads. The reload empties the list when no
 * spare id is set; otherwise it rebuilds every item inside one deferred refresh and selects the
 * first. A data change that touches spare structure rows runs the same reload through the base
 * class, using the stored keys.
 */
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.Data;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using WelriVio.UI.Lists;
using WelriVio.UI.Observables;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Lists
{
    public sealed class DetachedPartListData : ListData<DetachedPartSummary>
    {
        private readonly IDataHandler _dataHandler;
        private string _spareId;
        private string _contract;

        public DetachedPartListData(IDataHandler data, IUiController uiController, IEventAggregator eventAggregator)
            : base(uiController, eventAggregator)
        {
            _dataHandler = data;
            // Clearing the sort keeps the items in the order the data handler returns them.
            Items.Sort = null;
        }

        public async Task LoadData(string spareId, string contract)
        {
            _spareId = spareId;
            _contract = contract;
            await OnUpdateAsync();
        }

        protected override async Task OnUpdateAsync()
        {
            // Selection is cleared first so it never points at an item that is about to be
            // removed.
            SelectedItem = null;
            if (string.IsNullOrEmpty(_spareId))
            {
                Items.Clear();
                return;
            }
            var detachedParts = await _dataHandler.GetDetachedSpareParts(_spareId, _contract);
            // The result is fully materialised before the deferred refresh begins, so the list is
            // only touched once all rows are in memory.
            detachedParts = detachedParts.ToList();
            using (Items.DeferRefresh())
            {
                Items.Clear();
                foreach (var part in detachedParts)
                {
                    var summary = new DetachedPartSummary(part.InventoryPart, part.SpareStructure);
                    Items.Add(summary);
                }
                // This runs while the refresh is still deferred; an empty result makes
                // FirstOrDefault yield null, so nothing is selected.
                SelectedItem = Items?.FirstOrDefault();
            }
        }

        protected override async void OnDataChanged(DataChangedEventArgs args)
        {
            base.OnDataChanged(args);
            // Only changes that include spare structure rows trigger a reload; other changes go no
            // further than the base handler.
            if (args.ChangeSet.HasChanges<Weltador.Mobile.MWorkOrder.Data.MobileEquipSpareStructureRow>())
            {
                await UpdateAsync();
            }
        }
    }
}
