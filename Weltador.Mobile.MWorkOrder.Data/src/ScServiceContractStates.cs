/*
 * Four contract states, each carrying its name as ServerValue; Negotiated is last at 3, after
 * Closed.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum ScServiceContractStates
    {
        [ServerValue("Planned")]
        Planned,
        [ServerValue("Active")]
        Active,
        [ServerValue("Closed")]
        Closed,
        [ServerValue("Negotiated")]
        Negotiated
    }
}
