/*
 * Two flags: No is 0 with "N", Yes is 1 with "Y".
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum PmGenerateable
    {
        [ServerValue("N")]
        No,
        [ServerValue("Y")]
        Yes
    }
}
