/*
 * Seven statuses, Designed 0 through Renamed 6, numbered in declaration order.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum SerialOperationalStatus
    {
        Designed,
        NotApplicable,
        PlannedForOp,
        InOperation,
        OutOfOperation,
        Scrapped,
        Renamed
    }
}
