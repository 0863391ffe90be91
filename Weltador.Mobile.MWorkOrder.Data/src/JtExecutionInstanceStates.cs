/*
 * Incompleted and Incomplete are separate members. ExecutionInstanceStateExtensions maps only
 * Incompleted and turns Incomplete and every later member into Other.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
	public enum JtExecutionInstanceStates
	{
		Assigned,
		Accepted,
		Onroute,
		Waitingatlocation,
		Workstarted,
		Pendingcompletion,
		Completed,
		Incompleted,
		Cancelled,
		Incomplete,
		NotStarted,
		OnHold,
		Released,
		Started,
		Reported,
		Approved,
		Closed,
		CompletedWork,
		Invoiced,
		Undefined,
		Removed
	}
}
