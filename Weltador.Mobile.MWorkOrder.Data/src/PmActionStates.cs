/*
 * Three action states, Preliminary 0 to Obsolete 2, each carrying a string equal to its name.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum PmActionStates
    {
        [ServerValue("Preliminary")]
        Preliminary,
        [ServerValue("Active")]
        Active,
        [ServerValue("Obsolete")]
        Obsolete
    }
}
