/*
 * Optional, Mandatory and NotUsed carry "OP", "M" and "NU"; Execution carries none.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum MeterIdRequired
    {
        [ServerValue("OP")]
        Optional,
        [ServerValue("M")]
        Mandatory,
        [ServerValue("NU")]
        NotUsed,
        Execution
    }
}
