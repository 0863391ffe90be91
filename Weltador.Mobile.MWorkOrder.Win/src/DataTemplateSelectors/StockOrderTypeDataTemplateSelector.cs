/*
 * Chooses the list template for a stock order summary by its runtime type: requisition summaries,
 * purchase order summaries and requisition line summaries each have their own template property.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Weltador.Mobile.MWorkOrder.Core.Summaries;

namespace Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors
{
    public class StockOrderTypeDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PurchaseRequisitionTemplate { get; set; }
        public DataTemplate PurchaseOrderTemplate { get; set; }
        public DataTemplate RequisitionLineOrderTemplate { get; set; }

        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            if (item != null)
            {
                // The type checks run in this order, and the first one that matches decides the
                // template.
                if (item is StockOrderSummary)
                {
                    return PurchaseRequisitionTemplate;
                }
                else if (item is StockPurchaseOrderSummary)
                {
                    return PurchaseOrderTemplate;
                }
                else if(item is StockOrderRequisitionLineSummary)
                {
                    return RequisitionLineOrderTemplate;
                }
                // An item of any other type gets the requisition template, and so does a null item
                // below.
                return PurchaseRequisitionTemplate;
            }
            return PurchaseRequisitionTemplate;
        }
    }
}
