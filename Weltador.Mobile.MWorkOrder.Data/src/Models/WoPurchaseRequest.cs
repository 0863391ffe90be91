/*
 * Bundles a purchase request line with its purchase part, condition code and purchase requisition
 * rows.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    public class WoPurchaseRequest
    {
        public MobilePurchReqLineRow PurchaseRequestLine { get; set; }
        public PurchasePartRow PurchasePart { get; set; }
        public ConditionCodeRow ConditionCode { get; set; }
        public PurchaseRequisitionRow PurchaseRequisition { get; set; }
    }
}
