/*
 * Automatic carries "Y" at 0 and Manual "N" at 1, the reverse of the Pm yes/no flags.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum PurchCloseCode
    {
        [ServerValue("Y")]
        Automatic,
        [ServerValue("N")]
        Manual
    }
}
