/*
 * Numeric carries "1" at ordinal 0; Alphanumeric carries "2" at ordinal 1.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum TechnicalAttribType
    {
        [ServerValue("1")]
        Numeric,
        [ServerValue("2")]
        Alphanumeric
    }
}
