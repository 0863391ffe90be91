/*
 * Two supply options; ProjectInventory is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum MaintMatReqSup
    {
        ProjectInventory,
        InventOrder
    }
}
