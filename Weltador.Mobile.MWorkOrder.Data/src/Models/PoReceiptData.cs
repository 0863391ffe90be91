namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// A purchase order line to receive, with its purchase part, inventory part, condition code and
    /// receiving location.
    /// </summary>
    public class PoReceiptData
    {
        public PurchaseOrderLineRow PoReceipt { get; set; }
        public PurchasePartRow PurchasePart { get; set; }
        public InventoryPartRow InventoryPart { get; set; }
        public ConditionCodeRow ConditionCode { get; set; }
        public InventoryLocationRow Location { get; set; }
        public WorkTask WorkOrder { get; set; }
    }
}
