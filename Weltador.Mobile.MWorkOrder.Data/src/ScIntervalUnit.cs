/*
 * Five units, Day 0 to None 4, with no ServerValue strings, unlike PmIntervalUnit.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum ScIntervalUnit
    {
        Day,
        Week,
        Month,
        Year,
        None
    }
}
