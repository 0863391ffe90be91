/*
 * Eight location states, Contained 0 through Unlocated 7, each carrying a ServerValue string equal
 * to its name.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum PartSerialCatalogStates
    {
        [ServerValue("Contained")]
        Contained,
        [ServerValue("InFacility")]
        InFacility,
        [ServerValue("InInventory")]
        InInventory,
        [ServerValue("InRepairWorkshop")]
        InRepairWorkshop,
        [ServerValue("Issued")]
        Issued,
        [ServerValue("ReturnedToSupplier")]
        ReturnedToSupplier,
        [ServerValue("UnderTransportation")]
        UnderTransportation,
        /// <summary>
        /// Unlocated is last at 7; members appended after it leave the others' ordinals unchanged.
        /// </summary>
        [ServerValue("Unlocated")]
        Unlocated
    }
}
