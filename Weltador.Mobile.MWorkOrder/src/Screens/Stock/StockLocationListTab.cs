/*
 * Lists the stock locations of a single part as a tab. The part is identified by the contract and
 * part number in the tab's navigation arguments. The Unity resolver injects the data handler and
 * services through the [InjectionMethod] Initialize during OnCreate. OnStart reads the key again
 * each time and reloads the list, so the rows always reflect the latest query.
 */
using System.Threading.Tasks;
using Android.OS;
using Android.Views;

using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;

using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;

using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.Stock
{
    class StockLocationListTab : SummaryListTab<StockLocationSummary>
    {
        private IDataHandler _data;
        private INavigationService _navigationService;

        private string _contract;
        private string _partNo;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Resolver.BuildUp(this);
        }

        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Reuses the stock list activity layout for this tab's list.
            return inflater.Inflate(Resource.Layout.ActivityStockList, container, false);
        }

        [InjectionMethod]
        public void Initialize(IDataHandler data, IUiController uiController, INavigationService navigationService)
        {
            Initialize(uiController);
            _data = data;
            _navigationService = navigationService;
        }

        public override void OnStart()
        {
            base.OnStart();

            // The key is read on every start, not cached from creation.
            var navParam = NavigationHelper.GetNavigationParameter<StockNavParam>(Arguments);

            _contract = navParam.Contract;
            _partNo = navParam.PartNo;

            LoadData(_contract, _partNo);
        }

        /// <summary>
        /// Public entry point that starts the load without waiting for it. Items are replaced once
        /// the query completes.
        /// </summary>
        public async void LoadData(string contract, string partNo)
        {
            await GetStockLocationsData(contract, partNo);
        }

        private async Task GetStockLocationsData(string contract, string partNo)
        {
            var stockLocationData = await _data.GetStockLocationDetailsAsync(contract, partNo);

            // Clears and refills the list in one deferred refresh, with one summary for each
            // material location returned.
            using (Items.DeferRefresh())
            {
                Items.Clear();
                foreach (var data in stockLocationData.MobileMaterialLocations)
                {
                    Items.Add(new StockLocationSummary(data));
                }
            }
        }
    }
}
