namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// A material requisition line for a part with the maintenance requisition line it belongs to.
    /// </summary>
    public class StockMaterialReq
    {
        public MobileMaterialReqLineRow MobileMaterialReqLine { get; set; }
        public MaintMaterialReqLineRow MaintMaterialReqLine { get; set; }
    }
}
