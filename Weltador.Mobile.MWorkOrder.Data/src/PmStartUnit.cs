/*
 * Four units without Year, so None is 3 here but 4 in PmIntervalUnit.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum PmStartUnit
    {
        Day,
        Week,
        Month,
        None
    }
}
