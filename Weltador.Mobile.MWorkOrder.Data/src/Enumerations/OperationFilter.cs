/*
 * Two operation filters; All is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum OperationFilter
    {
        All,
        AssignedToMe,
    }
}
