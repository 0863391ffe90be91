using System.Collections.Generic;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// A part's inventory data with its material locations and the quantity available on them.
    /// </summary>
    public class Stock
    {
        public InventoryPartRow MobileSyncPart { get; set; }
        public MobileMaterialLocationRow MobileMaterialLocation { get; set; }
        public IEnumerable<MobileMaterialLocationRow> MobileMaterialLocations { get; set; }
        public double? Quantity { get; set; }
        public bool SerialTracking { get; set; }
    }
}
