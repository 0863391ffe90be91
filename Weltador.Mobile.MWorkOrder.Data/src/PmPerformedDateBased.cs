/*
 * No carries "N" at 0 and Yes carries "Y" at 1.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum PmPerformedDateBased
    {
        [ServerValue("N")]
        No,
        [ServerValue("Y")]
        Yes
    }
}
