/*
 * Seven order-line states, Released 0 through Cancelled 6, each carrying a ServerValue string
 * identical to its name; new states belong at the end.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum PurchaseOrderLineStates
    {
        [ServerValue("Released")]
        Released,
        [ServerValue("Confirmed")]
        Confirmed,
        [ServerValue("Arrived")]
        Arrived,
        [ServerValue("Received")]
        Received,
        [ServerValue("Closed")]
        Closed,
        [ServerValue("Stopped")]
        Stopped,
        [ServerValue("Cancelled")]
        Cancelled
    }
}
