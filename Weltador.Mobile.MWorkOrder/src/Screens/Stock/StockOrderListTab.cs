/*
 * Shows in one list the stock orders for a part at a site, mixing three kinds of rows: purchase
 * requisitions, purchase orders and requisition lines. Each kind is drawn with its own summary
 * definition under a header naming it. Injection calls Initialize, which sets the list data and
 * then builds the adapter from that list data's summary definition controller, so the order of
 * those two steps matters. Each OnStart loads by the contract and part number in the tab's
 * arguments, and the designer dialog and orientation changes handle the three row kinds
 * separately.
 */
using System.Threading.Tasks;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Core;
using Weltador.Mobile.MWorkOrder.Core.Lists;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework;
using WelriVio.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using Unity;
using Orientation = WelriVio.Utility.Orientation;

namespace Weltador.Mobile.MWorkOrder.Screens.Stock
{
    public class StockOrderListTab : SummaryListTab<StockOrdersListData, StockSummaryBase>
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(StockOrdersListData listData)
        {
            ListData = listData;
            // Must follow the ListData assignment, because the adapter reads its three summary
            // definitions from ListData.SummaryDefController.
            CreateStockOrderSummaryAdapter();
        }

        public override void OnStart()
        {
            base.OnStart();
            LoadData();
        }

        private async void LoadData()
        {
            // Contract and part number come from the StockNavParam that StockTabs passes to each
            // of its tabs.
            StockNavParam navParams = NavigationHelper.GetNavigationParameter<StockNavParam>(Arguments);
            string contract = navParams.Contract;
            string partNo = navParams.PartNo;
            await ListData.LoadAsync(contract, partNo);
        }

        private void CreateStockOrderSummaryAdapter()
        {
            SummaryDef stockOrderListSummaryDef = ListData.SummaryDefController.GetSummaryDef(typeof(StockOrderSummary));
            SummaryDef stockPurchaseSummaryDef = ListData.SummaryDefController.GetSummaryDef(typeof(StockPurchaseOrderSummary));
            SummaryDef stockReqLineSummaryDef = ListData.SummaryDefController.GetSummaryDef(typeof(StockOrderRequisitionLineSummary));
            Adapter = new StockOrderSummaryAdapter(stockOrderListSummaryDef, stockPurchaseSummaryDef, stockReqLineSummaryDef);
        }

        protected override async Task<bool> OpenSummaryDefDesigner()
        {
            IDialogService dialogService = Resolver.Resolve<IDialogService>();
            // The user picks which row kind's summary definition to design; the option order here
            // must match the switch below, with index 0 being purchase requisitions.
            int result = await dialogService.ShowAsync(string.Empty, string.Empty, new[] { Localisation.Properties.Resources.PurchaseRequisition, Localisation.Properties.Resources.PurchaseOrders, Localisation.Properties.Resources.RequisitionLineOrders }, false);
            switch (result)
            {
                case 0:
                    return await ListData.OpenPurchaseRequisitionSummaryDefDesignerAsync();
                case 1:
                    return await ListData.OpenPurchaseOrderSummaryDefDesignerAsync();
                case 2:
                    return await ListData.OpenRequisitionLineSummaryDefDesignerAsync();
                // Any other result, such as a value outside the three options, opens no designer
                // and reports false.
                default:
                    return false;
            }
        }

        protected override void UpdateLayout(Orientation? desiredOrientation = null)
        {
            base.UpdateLayout(desiredOrientation);

            // Each row kind has its own summary definition, so the variant for the new orientation
            // is chosen for all three types.
            ListData.SummaryDefController.UpdateSummaryDefVariant(typeof(StockOrderSummary), desiredOrientation: desiredOrientation);
            ListData.SummaryDefController.UpdateSummaryDefVariant(typeof(StockPurchaseOrderSummary), desiredOrientation: desiredOrientation);
            ListData.SummaryDefController.UpdateSummaryDefVariant(typeof(StockOrderRequisitionLineSummary), desiredOrientation: desiredOrientation);
        }

        /// <summary>
        /// Chooses the summary definition and header from the runtime type of each row, and wraps
        /// the usual item view in a vertical container with the header on top.
        /// </summary>
        private class StockOrderSummaryAdapter : SummaryListAdapter<StockSummaryBase>
        {
            private readonly SummaryDef _stockOrderSummaryDef;
            private readonly SummaryDef _stockPurchaseSummaryDef;
            private readonly SummaryDef _stockReqLineSummaryDef;

            public StockOrderSummaryAdapter(SummaryDef stockOrderSummaryDef, SummaryDef stockPurchaseSummaryDef, SummaryDef stockReqLineSummaryDef)
            {
                _stockOrderSummaryDef = stockOrderSummaryDef;
                _stockPurchaseSummaryDef = stockPurchaseSummaryDef;
                _stockReqLineSummaryDef = stockReqLineSummaryDef;
            }

            protected override SummaryDef GetSummaryDefForItem(StockSummaryBase item)
            {
                if (item is StockOrderSummary)
                {
                    return _stockOrderSummaryDef;
                }
                else if (item is StockPurchaseOrderSummary)
                {
                    return _stockPurchaseSummaryDef;
                }

                // Anything that is neither a StockOrderSummary nor a StockPurchaseOrderSummary is
                // drawn as a requisition line.
                return _stockReqLineSummaryDef;
            }

            private static string GetHeaderText(StockSummaryBase item)
            {
                if (item is StockOrderSummary)
                {
                    return Localisation.Properties.Resources.PurchaseRequisition;
                }
                else if (item is StockPurchaseOrderSummary)
                {
                    return Localisation.Properties.Resources.PurchaseOrders;
                }

                return Localisation.Properties.Resources.RequisitionLineOrders;
            }

            public override View GetItemView(StockSummaryBase item, View convertView, ViewGroup parent, int itemPosition)
            {
                LinearLayout container = convertView as LinearLayout;
                TextView header = container?.GetChildAt(0) as TextView;
                // A recycled container holds the header at child 0 and the previous item view at
                // child 1; that child is offered to the base class for reuse, while a fresh call
                // passes null.
                View view = base.GetItemView(item, container?.GetChildAt(1), parent, itemPosition);

                if (container == null)
                {
                    container = new LinearLayout(view.Context)
                    {
                        Orientation = Android.Widget.Orientation.Vertical,
                    };

                    header = new AppCompatTextView(view.Context, null, Resource.Attribute.stockOrderListHeaderStyle);

                    container.AddView(header);
                    container.AddView(view);
                }
                else
                {
                    // The base class may return a different view than the one offered, so child 1
                    // is replaced rather than assumed to be reused.
                    container.RemoveViewAt(1);
                    container.AddView(view);
                }

                if (header != null)
                {
                    // The header text is set on every call because a recycled container may have
                    // shown another kind of row.
                    header.Text = GetHeaderText(item);
                }

                return container;
            }
        }
    }
}
