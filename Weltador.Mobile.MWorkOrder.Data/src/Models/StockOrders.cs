using System.Collections.Generic;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// The open orders for a part on a site: purchase requisitions, purchase orders and material
    /// requisitions.
    /// </summary>
    public class StockOrders
    {
        public IEnumerable<MobilePurchReqLineRow> MobilePurchReqLines { get; set; }
        public IEnumerable<PurchaseOrderLineRow> PurchaseOrders { get; set; }
        public IEnumerable<StockMaterialReq> MobileMaterialRequisitionLines { get; set; }
    }
}
