/*
 * Lists incoming stock as summaries and opens IncomingStockDetails for the tapped row. OnCreate
 * sets the title and lets Unity's BuildUp run Initialize. Initialize injects the navigation
 * service and list data and builds the adapter. OnCreate then starts the initial load, and OnStart
 * asks the list data to update each time the screen becomes visible. A row that has an
 * IncomingStock record passes its nine key fields in a StockMoveNavParam, which
 * IncomingStockDetails reads back to load its form.
 */
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Lists.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Helpers;
using WelriVio.UI.Lists;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.StockMove
{
    [Activity]
    public class IncomingStockList : SummaryListActivity<IncomingStockDetailListData, IncomingStockSummary>
    {
        private INavigationService _navigationService;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.IncomingStock;

            // Must precede LoadData, because ListData is only assigned inside Initialize.
            Resolver.BuildUp(this);

            LoadData();
        }

        [InjectionMethod]
        public void Initialize(IUiController uiController, INavigationService navigationService, IncomingStockDetailListData incomingStockDetailListData)
        {
            base.Initialize(uiController);
            _navigationService = navigationService;
            ListData = incomingStockDetailListData;

            Adapter = new SummaryListAdapter<IncomingStockSummary>
            {
                SummaryDef = SummaryDef,
            };
        }

        protected override void OnStart()
        {
            base.OnStart();
            // UpdateAsync is not awaited. On the first launch it runs right after the LoadAsync
            // started in OnCreate.
            ListData.UpdateAsync();
        }

        private async Task LoadData()
        {
            await ListData.LoadAsync();
        }

        protected override void OnItemSelected(IncomingStockSummary item)
        {
            if (item.IncomingStock != null)
            {
                var param = StockMoveNavParam.FromIncomingStock(item.IncomingStock.ActivitySeq, item.IncomingStock.ConfigurationId, item.IncomingStock.Contract, item.IncomingStock.EngChgLevel, item.IncomingStock.LocationNo, item.IncomingStock.LotBatchNo, item.IncomingStock.PartNo, item.IncomingStock.SerialNo, item.IncomingStock.WaivDevRejNo);
                _navigationService.NavigateTo<IncomingStockDetails, StockMoveNavParam>(param);
            }
            else
            {
                // With no IncomingStock record, the details screen opens with no parameter, so its
                // LoadData loads nothing.
                _navigationService.NavigateTo<IncomingStockDetails>();
            }
        }
    }
}
