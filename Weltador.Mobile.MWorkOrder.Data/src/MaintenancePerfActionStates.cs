/*
 * Three action states, each tagged with a ServerValue string identical to its name.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum MaintenancePerfActionStates
    {
        [ServerValue("Active")]
        Active,
        [ServerValue("Hidden")]
        Hidden,
        [ServerValue("Blocked")]
        Blocked
    }
}
