namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Represents a spare part which is to replace or to remove
    /// </summary>
    public class DetachedSparePart
    {
        /// <summary>
        /// Initializing new instance with <see cref="InventoryPart" /> and <see cref="SpareStructure" />.
        /// </summary>
        /// <param name="inventoryPart">Inventory part row</param>
        /// <param name="spareStructure">Spare structure row</param>
        public DetachedSparePart(InventoryPartRow inventoryPart, MobileEquipSpareStructureRow spareStructure)
        {
            // Both rows are stored as given; either may be null.
            InventoryPart = inventoryPart;
            SpareStructure = spareStructure;
        }

        /// <summary>
        /// Spare Inventory Part
        /// </summary>
        public InventoryPartRow InventoryPart { get; private set; }

        /// <summary>
        /// Spare Structure
        /// </summary>
        public MobileEquipSpareStructureRow SpareStructure { get; private set; }
    }
}
