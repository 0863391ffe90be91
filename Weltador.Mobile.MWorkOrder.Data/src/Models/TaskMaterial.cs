/*
 * Bundles a material requisition line with its inventory part, condition code, location,
 * reservation flag, maintenance requisition line and related purchase request and purchase order
 * receipt rows.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    public class TaskMaterial
    {
        public MobileMaterialReqLineRow Material { get; set; }
        public InventoryPartRow SyncPart { get; set; }
        public ConditionCodeRow ConditionCode { get; set; }
        public MobileMaterialLocationRow MaterialLocation { get; set; }
        public bool IsReserved { get; set; }
        public MaintMaterialReqLineRow MaintMaterialReqLine { get; set; }
        public MobilePurchReqLineRow RelatedPurchaseRequest { get; set; }
        public PurchaseOrderLineRow RelatedPoReceipt { get; set; }
    }
}
