/*
 * Lists the spare parts of one equipment object for one contract. LoadAsync stores the contract
 * and object code and then calls UpdateAsync, which fetches the object details, rebuilds Items
 * from spares of that contract, and re-selects the spare that was selected before. Changes to
 * EquipmentObjectSpareRow data trigger the same reload, and OnSortItem reports every pair as
 * equal.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.ObjectDetails;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.Framework.Data;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using WelriVio.UI.Lists;
using Prism.Events;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.ObjectDetails
{
    public class ObjectSparesListData : ListData<ObjectSparesSummary>
    {
        private readonly IDataHandler _data;

        public ObjectSpareFormData RelatedFormData { get; set; }

        private string _contract;
        private string _mchCode;

        public ObjectSparesListData(IDataHandler data, IUiController uiController, IEventAggregator eventAggregator)
            : base(uiController, eventAggregator)
        { 
            _data = data; 
        }

        /// <summary>
        /// Must run before a reload has anything to show, since OnUpdateAsync needs both values to
        /// be non-empty.
        /// </summary>
        public Task LoadAsync(string contract, string mchCode)
        {
            _contract = contract;
            _mchCode = mchCode;
            return UpdateAsync();
        }

        protected override async Task OnUpdateAsync()
        {
            // With either value missing, only the selection is cleared; Items keep whatever they
            // held.
            if (!string.IsNullOrEmpty(_contract) && !string.IsNullOrEmpty(_mchCode))
            {
                // Keep track of the old selected value so we can try to re-select it later
                var oldSelected = SelectedItem;

                // Fetched before DeferRefresh, so the list is not held in a deferred state while
                // waiting.
                Obj obj = await _data.GetObjectDetailsAsync(_contract, _mchCode);

                using (Items.DeferRefresh())
                {
                    Items.Clear();

                    if (obj != null && obj.EquipmentObjectSpares != null)
                    {
                        // We need both this and the list data's contract to select items by
                        // Contract is included in the parameters to handle cases where two or more
                        // EquipmentObjectSpareRow items exist with the same MchSpareSeq, but different contract 
                        foreach (var x in obj.EquipmentObjectSpares.Where(x => x.Contract == _contract))
                        {
                            var item = new ObjectSparesSummary(x);

                            Items.Add(item);

                            // A spare matches when its MchSpareSeq equals the old one within
                            // float.Epsilon and its contract is the same; when no spare matches,
                            // SelectedItem is not reassigned here.
                            if (oldSelected != null && Math.Abs(item.ObjectSpare.MchSpareSeq - oldSelected.ObjectSpare.MchSpareSeq) < float.Epsilon && item.ObjectSpare.Contract == oldSelected.ObjectSpare.Contract)
                                SelectedItem = item;
                        }
                    }
                }
            }
            else
            {
                SelectedItem = null;
            }
        }

        protected override async void OnDataChanged(DataChangedEventArgs args)
        {
            base.OnDataChanged(args);
            // Only spare row changes reload the list; other data changes go to the base handler
            // alone.
            if (args.ChangeSet.HasChanges<EquipmentObjectSpareRow>() == true)
            {
                await UpdateAsync();
            }
        }

        protected override int OnSortItem(ObjectSparesSummary x, ObjectSparesSummary y)
        {
            return 0;
        }
    }
}
