/*
 * Lists the kinds of change a work task change event can report.
 */
namespace Weltador.Mobile.MWorkOrder.Events.EventArguments
{
    public enum ExecutionInstanceChangeType
    {
        ExecutionInstance,
        State,
        Details
    }
}
