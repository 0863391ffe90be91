using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// A summary of the values to be used when removing a spare part from equipment
    /// </summary>
    [Summary]
    public class DetachedPartSummary : SummaryBase<DetachedPartSummary>
    {
        /// <summary>
        /// Only the non-RFID constructor sets this, so it is null for RFID-tagged parts. No layout
        /// below reads it, so both kinds of summary render the same way.
        /// </summary>
        private MobileMaterialReqLineRow _mobileMaterialReqLine;

        /// <summary>
        /// Material Requisition Line information
        /// </summary>
        [SummaryRowItem(IsPrimary = true)]
        public MobileMaterialReqLineRow MobileMaterialReqLine
        {
            // Plain backing-field read. The layouts bind through this property.
            get
            {
                return _mobileMaterialReqLine;
            }
            set
            {
                // Assigning the current value again raises no change notification, so bound views
                // are not refreshed needlessly.
                if (_mobileMaterialReqLine != value)
                {
                    _mobileMaterialReqLine = value;
                    OnPropertyChanged(() => MobileMaterialReqLine);
                }
            }
        }

        private InventoryPartRow _inventoryPart;

        /// <summary>
        /// The inventory part information (handles part no and part description)
        /// </summary>
        [SummaryRowItem]
        public InventoryPartRow InventoryPart
        {
            get
            {
                return _inventoryPart;
            }
            set
            {
                if (_inventoryPart != value)
                {
                    _inventoryPart = value;
                    OnPropertyChanged(() => InventoryPart);
                }
            }
        }

        /// <summary>
        /// This is null for RFID-tagged parts, because that constructor takes no spare row.
        /// </summary>
        private EquipmentObjectSpareRow _equipmentObjectSpare;

        /// <summary>
        /// The equipment object spare information currently attached to the equipment
        /// </summary>
        [SummaryRowItem]
        public EquipmentObjectSpareRow EquipmentObjectSpare
        {
            get
            {
                return _equipmentObjectSpare;
            }
            set
            {
                if (_equipmentObjectSpare != value)
                {
                    _equipmentObjectSpare = value;
                    OnPropertyChanged(() => EquipmentObjectSpare);
                }
            }
        }

        /// <summary>
        /// Every row of DefaultLayout reads from this property or InventoryPart, so both
        /// constructors must supply these two.
        /// </summary>
        private MobileEquipSpareStructureRow _mobileEquipSpareStructure;

        /// <summary>
        /// The equipment structure node where the part is currently attached 
        /// </summary>
        [SummaryRowItem]
        public MobileEquipSpareStructureRow MobileEquipSpareStructure
        {
            get
            {
                return _mobileEquipSpareStructure;
            }
            set
            {
                if (_mobileEquipSpareStructure != value)
                {
                    _mobileEquipSpareStructure = value;
                    OnPropertyChanged(() => MobileEquipSpareStructure);
                }
            }
        }

        /// <summary>
        /// Constructor for RFID tag encoded part
        /// </summary>
        /// <param name="inventoryPart"></param>
        /// <param name="mobileEquipSpareStructure"></param>
        public DetachedPartSummary(InventoryPartRow inventoryPart, MobileEquipSpareStructureRow mobileEquipSpareStructure)
        {
            // Only the two rows that DefaultLayout reads are set here. MobileMaterialReqLine and
            // EquipmentObjectSpare stay null.
            InventoryPart = inventoryPart;
            MobileEquipSpareStructure = mobileEquipSpareStructure;
        }

        /// <summary>
        /// Constructor for Non RFID tag part
        /// </summary>
        /// <param name="mobileMaterialReqLine"></param>
        /// <param name="inventoryPart"></param>
        /// <param name="equipmentObjectSpare"></param>
        /// <param name="mobileEquipSpareStructure"></param>
        public DetachedPartSummary(MobileMaterialReqLineRow mobileMaterialReqLine, InventoryPartRow inventoryPart, EquipmentObjectSpareRow equipmentObjectSpare, MobileEquipSpareStructureRow mobileEquipSpareStructure)
        {
            // Assigning through the properties rather than the fields fires change notifications,
            // even while the object is still being built.
            MobileMaterialReqLine = mobileMaterialReqLine;
            InventoryPart = inventoryPart;
            EquipmentObjectSpare = equipmentObjectSpare;
            MobileEquipSpareStructure = mobileEquipSpareStructure;
        }

        /// <summary>
        /// Default layout for the WorkOrders.SpareUnit.List view
        /// </summary>
        /// <param name="builder"></param>
        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            // Each row pairs the component-level value with the spare-level value, so the two
            // identifiers line up in columns.
            builder.AddRow(
                Path(x => x.MobileEquipSpareStructure.ComponentSpareId),
                Path(x => x.MobileEquipSpareStructure.SpareId));

            builder.AddRow(
                Path(x => x.MobileEquipSpareStructure.ComponentSpareContract),
                Path(x => x.MobileEquipSpareStructure.SpareContract));

            // The part description comes from the inventory part, not the structure node. A null
            // InventoryPart therefore leaves this row without a value.
            builder.AddRow(
                Path(x => x.InventoryPart.PartDesc));
        }
    }
}
