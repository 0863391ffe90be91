/*
 * Ten states, Assigned 0 through Other 9; inserting a member renumbers all later ones.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum ExecutionInstanceState
    {
        Assigned,
        Accepted,
        OnRoute,
        WaitingAtLocation,
        WorkStarted,
        PendingCompletion,
        Completed,
        Incompleted,
        Cancelled,
        Other
    }
}
