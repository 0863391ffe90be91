/*
 * Five interval units; only Day carries a ServerValue string, "5".
 */
using WelriVio.Data;
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum PmIntervalUnit
    {
        [ServerValue("5")]
        Day,
        Week,
        Month,
        Year,
        None
    }
}
