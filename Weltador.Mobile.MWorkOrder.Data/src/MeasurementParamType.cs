/*
 * Accumulated carries ServerValue "A" and Limit "L"; Text carries none.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum MeasurementParamType
    {
        [ServerValue("A")]
        Accumulated,
        [ServerValue("L")]
        Limit,
        Text
    }
}
