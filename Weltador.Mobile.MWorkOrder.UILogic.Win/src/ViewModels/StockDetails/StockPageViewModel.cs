/*
 * Lists inventory parts that are in stock. It loads part and quantity pairs from the data handler,
 * keeps those with a positive quantity, sorts them by contract and then part number, and navigates
 * to the stock detail page for a chosen part. The three overrides are hooks defined by
 * ListPageViewModel for loading, selection and sorting.
 */
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation;
using WelriVio.Framework.Profiles;
using WelriVio.UI.Navigation;
using WelriVio.UI.Summaries;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.StockDetails
{
    public class StockPageViewModel : ListPageViewModel<StockSummary>, INavigationAware
    {
        public StockPageViewModel(
        IDataHandler dataHandler,
        IAppNavigationService navigationService,
        ISummaryDefController summaryDefController,
        ILocalProfile localProfile)
            : base(navigationService, summaryDefController, localProfile, LocalisedStrings.ViewPartAvailability, "Large", "Views/StockList")
        {
            _dataHandler = dataHandler;
            _navigationService = navigationService;
        }

        protected override async Task<IEnumerable<StockSummary>> OnLoadItems()
        {
            var parts = await _dataHandler.GetInventoryPartsAndQuantities();
            // A null, zero or negative quantity drops the part; for example, pairs (A, 5), (B, 0)
            // and (C, null) yield only A.
            var list = parts.Where(x => x.Item2.HasValue && x.Item2 > 0).Select(x =>
            {
                return new StockSummary(x.Item1, x.Item2);
            }).ToList();
            return list;
        }

        protected override void OnItemSelected(StockSummary item)
        {
            // The contract and part number become the parameter that the stock detail page and its
            // panels parse on arrival.
            StockNavParam navParam = StockNavParam.FromStock(item.SyncPart.Contract, item.SyncPart.PartNo);
            _navigationService.NavigateToStockDetail(navParam);
        }

        protected override int OnSortItem(StockSummary a, StockSummary b)
        {
            // Contract decides first and part number only breaks ties. Comparer<string>.Default is
            // culture-aware and puts null before any string, so within one contract part "20"
            // sorts before part "3".
            var contractComp = Comparer<string>.Default.Compare(a.SyncPart.Contract, b.SyncPart.Contract);

            if (contractComp != 0)
                return contractComp;

            return Comparer<string>.Default.Compare(a.SyncPart.PartNo, b.SyncPart.PartNo);
        }

        private readonly IDataHandler _dataHandler;
        private readonly IAppNavigationService _navigationService;
    }
}
