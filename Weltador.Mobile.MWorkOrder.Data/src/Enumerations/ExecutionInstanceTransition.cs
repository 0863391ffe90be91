/*
 * Lists transitions as an int enum with distinct values from Accept 0 to Unassign 17, followed by
 * aliases.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    /// <summary>
    /// The values follow declaration order, from Accept 0 to Return 14.
    /// </summary>
    public enum ExecutionInstanceTransition
    {
        Accept,
        Travel,
        Arrived,
        StartWork,
        Pending,
        Incomplete,
        Complete,
        Cancel,
        OnHold,
        OffHold,
        StartReturnTravel,
        StopReturnTravel,
        Abort,
        Reject,
        Return,
        /// <summary>
        /// NewWorkAssignment, Report and Unassign follow Return and take the values 15 to 17.
        /// </summary>
        NewWorkAssignment,
        Report,
        Unassign,
        /// <summary>
        /// Accepted and AssignToMe equal Accept, which is 0 and the default.
        /// </summary>
        Accepted = Accept,
        AssignToMe = Accept,
        Finish = Complete,
        Pause = OnHold,
        ReadyToApprove = Pending,
        Resume = OffHold,
        Start = StartWork
    }
}
