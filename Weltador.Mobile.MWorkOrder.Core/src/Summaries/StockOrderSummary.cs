/*
 * Shows a purchase requisition line as a stock summary whose layout takes every field from that
 * one row. Like the other stock summaries, it derives from StockSummaryBase and declares its own
 * Path helper for layout expressions.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    using WelriVio.UI.Observables;
    using WelriVio.UI.Summaries;
    using Weltador.Mobile.MWorkOrder.Data;
    using Weltador.Mobile.MWorkOrder.Localisation;
    using System;

    [Summary]
    public class StockOrderSummary: StockSummaryBase
    {
        public const string DefaultLayoutName = "";

        private MobilePurchReqLineRow _purchaseRequisition;

        [SummaryRowItem(IsPrimary = true)]
        public MobilePurchReqLineRow PurchaseRequisition
        {
            get { return _purchaseRequisition; }
            set
            {
                if (_purchaseRequisition != value)
                {
                    _purchaseRequisition = value;
                    OnPropertyChanged(() => PurchaseRequisition);
                }
            }
        }

        public StockOrderSummary(MobilePurchReqLineRow purchaseRequisition)
        {
            PurchaseRequisition = purchaseRequisition;
        }

        /// <summary>
        /// Registered both through the plain attribute and under DefaultLayoutName. Original
        /// quantity sits beside the work order number, and the wanted receipt date sits beside the
        /// requisition number.
        /// </summary>
        [SummaryLayout]
        [SummaryLayout(Name = DefaultLayoutName)]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.PurchaseRequisition.OriginalQty), Path(x => x.PurchaseRequisition.WoNo));
            builder.AddRow(Path(x => x.PurchaseRequisition.WantedReceiptDate), Path (x => x.PurchaseRequisition.RequisitionNo));
        }

        /// <summary>
        /// Turns a lambda over this class into a property path through ObservableUtils.
        /// </summary>
        private static string Path<P>(System.Linq.Expressions.Expression<Func<StockOrderSummary,P>> propertyExpression)
        {
            return ObservableUtils.Path<StockOrderSummary, P>(propertyExpression);
        }
    }
}
