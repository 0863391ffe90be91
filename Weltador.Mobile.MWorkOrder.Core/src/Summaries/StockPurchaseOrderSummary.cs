/*
 * Shows a purchase order line as a stock summary whose layout is a single row of planned delivery
 * date and order number.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    using WelriVio.UI.Observables;
    using WelriVio.UI.Summaries;
    using Weltador.Mobile.MWorkOrder.Data;
    using Weltador.Mobile.MWorkOrder.Localisation;
    using System;
    using System.Linq.Expressions;

    [Summary]
    public class StockPurchaseOrderSummary : StockSummaryBase
    {
        public const string DefaultLayoutName = "";

        private PurchaseOrderLineRow _purchaseOrder;

        [SummaryRowItem(IsPrimary = true)]
        public PurchaseOrderLineRow PurchaseOrder
        {
            get { return _purchaseOrder; }
            set
            {
                if (_purchaseOrder != value)
                {
                    _purchaseOrder = value;
                    OnPropertyChanged(() => PurchaseOrder);
                }
            }
        }
        /// <summary>
        /// Stores the row through the setter. Passing null leaves the field at its initial null and
        /// raises no notification.
        /// </summary>
        public StockPurchaseOrderSummary(PurchaseOrderLineRow purchaseOrder)
        {
            PurchaseOrder = purchaseOrder;
        }

        [SummaryLayout]
        [SummaryLayout(Name = DefaultLayoutName)]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.PurchaseOrder.PlannedDeliveryDate), Path(x => x.PurchaseOrder.OrderNo));
        }

        /// <summary>
        /// The base is closed over StockSummaryBase, so this overload types the lambda parameter as
        /// this class, which lets PurchaseOrder be named in paths.
        /// </summary>
        private static string Path<P>(Expression<Func<StockPurchaseOrderSummary,P>> propertyExpression)
        {
            return ObservableUtils.Path<StockPurchaseOrderSummary, P>(propertyExpression);
        }
    }
}
