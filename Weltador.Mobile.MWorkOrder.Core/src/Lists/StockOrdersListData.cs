/*
 * Lists the open stock activity for one contract and part number: purchase requisition lines,
 * purchase order lines and material requisition lines, each wrapped in its own summary type.
 * LoadAsync stores the contract and part and refreshes through UpdateAsync. OnUpdateAsync rebuilds
 * Items and records each item's insertion position in _sortOrder, which OnSortItem then uses. As a
 * result, the list keeps the order in which rows were added: requisitions first, then purchase
 * orders, then requisition lines. Each of the three kinds has its own summary definition and its
 * own designer entry point, and GetSummaryDefForItem and GetHeaderTextForItem choose between them
 * by runtime type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Database;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Lists
{
    public sealed class StockOrdersListData : ListData<StockSummaryBase>
    {

        private SummaryDef _purchaseRequisitionSummaryDef;
        /// <summary>
        /// Defines the summary def to use for purchase requisition row.
        /// </summary>
        public SummaryDef PurchaseRequisitionSummaryDef
        {
            get { return _purchaseRequisitionSummaryDef; }
            set
            {
                if (_purchaseRequisitionSummaryDef != value)
                {
                    _purchaseRequisitionSummaryDef = value;
                    OnPropertyChanged(() => PurchaseRequisitionSummaryDef);
                }
            }
        }

        private SummaryDef _purchaseOrderSummaryDef;
        /// <summary>
        /// Defines the summary def to use for purchase order row.
        /// </summary>
        public SummaryDef PurchaseOrderSummaryDef
        {
            get { return _purchaseOrderSummaryDef; }
            set
            {
                if (_purchaseOrderSummaryDef != value)
                {
                    _purchaseOrderSummaryDef = value;
                    OnPropertyChanged(() => PurchaseOrderSummaryDef);
                }
            }
        }

        private SummaryDef _requisitionLineSummaryDef;
        /// <summary>
        /// Defines the summary def to use for requisition line row.
        /// </summary>
        public SummaryDef RequisitionLineSummaryDef
        {
            get { return _requisitionLineSummaryDef; }
            set
            {
                if (_requisitionLineSummaryDef != value)
                {
                    _requisitionLineSummaryDef = value;
                    OnPropertyChanged(() => RequisitionLineSummaryDef);
                }
            }
        }

        /// <summary>
        /// Maps each item to its position in the last rebuild. For example, two requisitions and
        /// one purchase order get 0, 1 and 2.
        /// </summary>
        private Dictionary<StockSummaryBase, int> _sortOrder = new Dictionary<StockSummaryBase, int>();

        private readonly IDataHandler _data;

        /// <summary>
        /// Null until LoadAsync is called; while either this or _partNo is null, updates produce an
        /// empty list.
        /// </summary>
        private string _contract;
        private string _partNo;

        public StockOrdersListData(IUiController uiController, IEventAggregator eventAggregator, IDataHandler data)
            : base(uiController, eventAggregator)
        {
            _data = data;
            // The three definitions are fetched once here; the setters below raise change
            // notifications only when the value actually changes.
            PurchaseRequisitionSummaryDef = uiController.GetSummaryDef(typeof(StockOrderSummary));
            PurchaseOrderSummaryDef = uiController.GetSummaryDef(typeof(StockPurchaseOrderSummary));
            RequisitionLineSummaryDef = uiController.GetSummaryDef(typeof(StockOrderRequisitionLineSummary));
        }

        public Task LoadAsync(string contract, string partNo)
        {
            _contract = contract;
            _partNo = partNo;
            return UpdateAsync();
        }

        protected override async Task OnUpdateAsync()
        {
            // A fresh map is made on every update so positions from earlier loads never leak into
            // the sort.
            _sortOrder = new Dictionary<StockSummaryBase, int>();

            // The early exit clears Items without a deferred refresh and leaves _sortOrder empty.
            if (_contract == null || _partNo == null)
            {
                Items.Clear();
                return;
            }

            StockOrders stockOrders = await _data.GetStockOrdersAsync(_contract, _partNo);
            using (Items.DeferRefresh())
            {
                Items.Clear();

                foreach (MobilePurchReqLineRow row in stockOrders.MobilePurchReqLines)
                {
                    var item = new StockOrderSummary(row);
                    // Count before the insert is the next free position, so positions run 0, 1, 2
                    // and so on across all three loops.
                    _sortOrder[item] = _sortOrder.Count;
                    Items.Add(item);
                }

                foreach (PurchaseOrderLineRow row in stockOrders.PurchaseOrders)
                {
                    var item = new StockPurchaseOrderSummary(row);
                    _sortOrder[item] = _sortOrder.Count;
                    Items.Add(item);
                }

                // Each material requisition entry pairs a mobile line with its maintenance line,
                // and both go into one summary.
                foreach (StockMaterialReq row in stockOrders.MobileMaterialRequisitionLines)
                {
                    var item = new StockOrderRequisitionLineSummary(row.MobileMaterialReqLine, row.MaintMaterialReqLine);
                    _sortOrder[item] = _sortOrder.Count;
                    Items.Add(item);
                }
            }
        }

        /// <summary>
        /// The single designer entry point is not supported, because each of the three row kinds
        /// has its own definition. Callers use the three type-specific methods below instead.
        /// </summary>
        protected override Task<bool> OnOpenSummaryDefDesigner()
        {
            throw new System.InvalidOperationException();
        }

        public Task<bool> OpenPurchaseRequisitionSummaryDefDesignerAsync()
        {
            // Sample rows are the current items of this kind, ordered by requisition number, then
            // wanted receipt date, then original quantity.
            var sampleData = new List<StockOrderSummary>();
            foreach (var sample in Items.OfType<StockOrderSummary>()
                .OrderBy(x => x.PurchaseRequisition.RequisitionNo)
                .ThenBy(x => x.PurchaseRequisition.WantedReceiptDate)
                .ThenBy(x => x.PurchaseRequisition.OriginalQty))
            {
                sampleData.Add(sample);
            }
            // If no items of this kind are loaded, the designer is given an empty sample list.
            return SummaryDefController.OpenSummaryDefDesigner(typeof(StockOrderSummary), PurchaseRequisitionSummaryDef.LayoutName, sampleData);
        }

        public Task<bool> OpenPurchaseOrderSummaryDefDesignerAsync()
        {
            // Purchase order samples are ordered by order number, then planned delivery date, then
            // quantity received.
            var sampleData = new ViewableCollection<StockPurchaseOrderSummary>();
            foreach (var sample in Items.OfType<StockPurchaseOrderSummary>()
                .OrderBy(x => x.PurchaseOrder.OrderNo)
                .ThenBy(x => x.PurchaseOrder.PlannedDeliveryDate)
                .ThenBy(x => x.PurchaseOrder.QtyReceived))
            {
                sampleData.Add(sample);
            }
            return SummaryDefController.OpenSummaryDefDesigner(typeof(StockPurchaseOrderSummary), PurchaseOrderSummaryDef.LayoutName, sampleData);
        }

        public Task<bool> OpenRequisitionLineSummaryDefDesignerAsync()
        {
            var sampleData = new ViewableCollection<StockOrderRequisitionLineSummary>();
            // The null-conditional access lets lines without a maintenance line sort with a null
            // date, and with the default comparer a null sorts before any date.
            foreach (var sample in Items.OfType<StockOrderRequisitionLineSummary>()
                .OrderBy(x => x.MobileMaterialOrder.MaintMaterialOrderNo)
                .ThenBy(x => x.MaintMaterialReqLine?.DateRequired)
                .ThenBy(x => x.MobileMaterialOrder.PlanQty))
            {
                sampleData.Add(sample);
            }
            return SummaryDefController.OpenSummaryDefDesigner(typeof(StockOrderRequisitionLineSummary), RequisitionLineSummaryDef.LayoutName, sampleData);
        }

        /// <summary>
        /// Anything that is neither a requisition nor a purchase order falls through to the
        /// requisition line definition.
        /// </summary>
        public override SummaryDef GetSummaryDefForItem(StockSummaryBase item)
        {
            if (item is StockOrderSummary)
                return PurchaseRequisitionSummaryDef;

            if (item is StockPurchaseOrderSummary)
                return PurchaseOrderSummaryDef;

            return RequisitionLineSummaryDef;
        }

        /// <summary>
        /// Uses the same type test as GetSummaryDefForItem, so a row's header and its layout always
        /// come from the same kind.
        /// </summary>
        public static string GetHeaderTextForItem(StockSummaryBase item)
        {
            if (item is StockOrderSummary)
                return Resources.PurchaseRequisition;

            if (item is StockPurchaseOrderSummary)
                return Resources.PurchaseOrders;

            return Resources.RequisitionLineOrders;
        }

        /// <summary>
        /// Sorting restores insertion order. An item not added by the last OnUpdateAsync has no
        /// entry, and the dictionary lookup throws KeyNotFoundException.
        /// </summary>
        protected override int OnSortItem(StockSummaryBase x, StockSummaryBase y)
        {
            int xOrder = _sortOrder[x];
            int yOrder = _sortOrder[y];
            return xOrder.CompareTo(yOrder);
        }
    }
}
