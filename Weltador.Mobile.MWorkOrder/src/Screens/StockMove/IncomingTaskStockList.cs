/*
 * Lists the stock lines of one incoming transport task and opens IncomingStockDetails for the
 * selected line. The task is identified by the StockMoveNavParam that IncomingTaskList builds from
 * the task's Source, and LoadData passes that Source to the list data's LoadAsync. Initialize runs
 * through Unity's BuildUp in OnCreate. It injects the navigation service and list data and builds
 * a plain summary adapter. OnStart requests an update each time the screen is shown.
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
    public class IncomingTaskStockList : SummaryListActivity<IncomingTransportTaskStocksListData, IncomingTransportTaskStockSummary>
    {
        private INavigationService _navigationService;
        
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.IncomingStock;

            // Must precede LoadData, because ListData is assigned in Initialize.
            Resolver.BuildUp(this);

            LoadData();
        }

        [InjectionMethod]
        public void Initialize(IUiController uiController, INavigationService navigationService, IncomingTransportTaskStocksListData incomingTransportTaskStocksListData)
        {
            base.Initialize(uiController);
            _navigationService = navigationService;
            ListData = incomingTransportTaskStocksListData;

            Adapter = new SummaryListAdapter<IncomingTransportTaskStockSummary>
            {
                SummaryDef = SummaryDef,
            };
        }

        protected override void OnStart()
        {
            base.OnStart();
            ListData.UpdateAsync();
        }

        private async Task LoadData()
        {
            var param = NavigationHelper.GetNavigationParameter<StockMoveNavParam>(Intent);
            // When the screen is opened without a parameter, LoadAsync is never called, though
            // OnStart still calls UpdateAsync.
            if (param != null)
            {
                await ListData.LoadAsync(param.Source);
            }
        }

        protected override void OnItemSelected(IncomingTransportTaskStockSummary item)
        {
            // Same hand-off as IncomingStockList: the stock record's nine key fields are passed,
            // or no parameter at all when the record is null.
            if (item.IncomingStock != null)
            {
                var param = StockMoveNavParam.FromIncomingStock(item.IncomingStock.ActivitySeq, item.IncomingStock.ConfigurationId, item.IncomingStock.Contract, item.IncomingStock.EngChgLevel, item.IncomingStock.LocationNo, item.IncomingStock.LotBatchNo, item.IncomingStock.PartNo, item.IncomingStock.SerialNo, item.IncomingStock.WaivDevRejNo);
                _navigationService.NavigateTo<IncomingStockDetails, StockMoveNavParam>(param);
            }
            else
            {
                _navigationService.NavigateTo<IncomingStockDetails>();
            }
        }
    }
}
