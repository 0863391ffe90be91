/*
 * Seven inventory actions numbered IncomingStock 0 to UnplannedIncomingStock 6; values follow
 * declaration order.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum InventoryActionType
    {
        IncomingStock,
        IncomingTransportTasks,
        OutgoingStock,
        AddTransportTask,
        PlannedIncomingTasks,
        UnplannedOutgoingStock,
        UnplannedIncomingStock
    }
}
