/*
 * Lists the material reservations for one part at one site inside a tab. OnStart reads the
 * contract and part number from the tab's arguments and starts LoadData. LoadData awaits the list
 * data helper built in Initialize and then replaces Items with its results.
 */
using Android.OS;
using Android.Views;
using Weltador.Mobile.MWorkOrder.Core.Lists;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.Stock
{
    internal class StockReservationsListTab : SummaryListTab<MaterialAllocationSummary>
    {
        private StockReservationsListData _listData;
        private string _contract;
        private string _partNo;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Resolver.BuildUp(this);
        }

        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.summary_list_with_empty_container, container, false);
        }

        [InjectionMethod]
        public void Initialize(IDataHandler data, IUiController uiController)
        {
            base.Initialize(uiController);
            // The helper is created for this tab from the injected data handler and UI controller,
            // with null as its third argument.
            _listData = new StockReservationsListData(data, uiController, null);
        }

        public override void OnStart()
        {
            base.OnStart();
            StockNavParam navParams = NavigationHelper.GetNavigationParameter<StockNavParam>(Arguments);
            _contract = navParams.Contract;
            _partNo = navParams.PartNo;
            LoadData();
        }

        public async void LoadData()
        {
            await _listData.LoadAsync(_contract, _partNo);

            // The clear and the adds are batched under DeferRefresh so the list redraws once after
            // the whole replacement; with no results, Items ends up empty.
            using (Items.DeferRefresh())
            {
                Items.Clear();
                foreach (MaterialAllocationSummary request in _listData.Items)
                {
                    Items.Add(request);
                }
            }
        }
    }
}
