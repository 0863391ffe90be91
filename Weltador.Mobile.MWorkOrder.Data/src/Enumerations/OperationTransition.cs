/*
 * Ten transitions, Start 0 through Unreserve 9, numbered in declaration order.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum OperationTransition
    {
        Start,
        ClockIn,
        ClockOut,
        Complete,
        Cancel,
        OnHold,
        Other,
        Reserve,
        Resume,
        Unreserve
    }
}
