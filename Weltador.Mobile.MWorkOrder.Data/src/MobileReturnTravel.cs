/*
 * Start carries "1" and Finish "2", one above their ordinals 0 and 1.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum MobileReturnTravel
    {
        [ServerValue("1")]
        Start,
        [ServerValue("2")]
        Finish
    }
}
