/*
 * Lists stock parts and their quantities, sorted by part number. On selection, it opens the tab
 * screen for that part. The Unity resolver fills the services through the [InjectionMethod]
 * Initialize during OnCreate. OnStart then reloads the list from the data handler every time the
 * activity becomes visible.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.OS;

using WelriVio.UI;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;

using Unity;

using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI.Helpers;
using WelriVio.Framework;
using WelriVio.Framework.UI;

namespace Weltador.Mobile.MWorkOrder.Screens.Stock
{

    /// <summary>
    /// Displays a list of PartNos and their Qty
    /// </summary>
    [Activity]
    class StockList : SummaryListActivity<StockSummary>
    {
        private IDataHandler _data;
        private INavigationService _navigationService;
        private IUser _user;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.Stock;
            SetContentView(Resource.Layout.ActivityStockList);

            // Each list row is titled with its part number.
            ItemTitleSelector = x => x.SyncPart.PartNo;

            // Runs the injected Initialize, which must happen before OnStart uses _data.
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(IDataHandler data, IUiController uiController, INavigationService navigationService, IUser userInfo)
        {
            Initialize(uiController);
            _data = data;
            _navigationService = navigationService;
            _user = userInfo;
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Runs on every start, so the list is refreshed after returning from a detail screen.
            LoadData();
        }

        private async void LoadData()
        {
            await GetStockData();
        }

        private async Task GetStockData()
        {
            // Each result pairs a part (Item1) with its quantity (Item2).
            var stockData = await _data.GetInventoryPartsAndQuantities();

            // DeferRefresh batches the clear, the adds and the sort into a single list update.
            using (Items.DeferRefresh())
            {
                Items.Clear();
                foreach (var data in stockData)
                {
                    // There might be a query bug with the typhoon phone. It might return items with 0 qty.
                    if (data.Item2 > 0)
                    {
                        Items.Add(new StockSummary(data.Item1, data.Item2));
                    }
                }

                // Orders rows by PartNo using the default string comparer.
                Items.Sort = (x, y) => Comparer<string>.Default.Compare(x.SyncPart.PartNo, y.SyncPart.PartNo);
            }
        }

        protected override void OnItemSelected(StockSummary item)
        {
            if (item != null)
            {
                // Passes the part's contract and part number so the tabs can load that one part.
                _navigationService.NavigateTo<StockTabs, StockNavParam>(StockNavParam.FromStock(item.SyncPart.Contract, item.SyncPart.PartNo));
            }
        }
    }
}
