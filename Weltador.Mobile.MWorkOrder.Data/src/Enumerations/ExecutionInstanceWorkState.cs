/*
 * Four work phases; Planning is 0 and the default, Reporting is 3.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum ExecutionInstanceWorkState
    {
        Planning,
        Working,
        WorkingOnHold,
        Reporting
    }
}
