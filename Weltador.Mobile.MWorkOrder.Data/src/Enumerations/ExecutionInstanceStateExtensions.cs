/*
 * Converts between JtExecutionInstanceStates, ExecutionInstanceState and
 * ExecutionInstanceTransition, and gives each a localised label from Resources. A transition maps
 * both to the state it leads to and, separately, to the survey workflow it opens. The labels for
 * Cancel, StartWork and Travel depend on the instance's current state, so the same transition can
 * read differently at different points of a job. Values with no mapping fall back to Other, to
 * null, or to the enum's own name.
 */
using Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
	public static class ExecutionInstanceStateExtensions
	{
		/// <summary>
		/// Each of the nine Jt states Assigned through Cancelled maps to the app state of the same
		/// name. Incomplete is a separate member from Incompleted and is not matched here, so it
		/// becomes Other, as do OnHold, Released, Closed and every later member.
		/// </summary>
		public static ExecutionInstanceState ToExecutionInstanceState(this JtExecutionInstanceStates state)
		{
			switch (state)
			{
				case JtExecutionInstanceStates.Accepted:
					return ExecutionInstanceState.Accepted;
				case JtExecutionInstanceStates.Assigned:
					return ExecutionInstanceState.Assigned;
				case JtExecutionInstanceStates.Cancelled:
					return ExecutionInstanceState.Cancelled;
				case JtExecutionInstanceStates.Completed:
					return ExecutionInstanceState.Completed;
				case JtExecutionInstanceStates.Incompleted:
					return ExecutionInstanceState.Incompleted;
				case JtExecutionInstanceStates.Onroute:
					return ExecutionInstanceState.OnRoute;
				case JtExecutionInstanceStates.Pendingcompletion:
					return ExecutionInstanceState.PendingCompletion;
				case JtExecutionInstanceStates.Waitingatlocation:
					return ExecutionInstanceState.WaitingAtLocation;
				case JtExecutionInstanceStates.Workstarted:
					return ExecutionInstanceState.WorkStarted;
				default:
					return ExecutionInstanceState.Other;
			}
		}

		/// <summary>
		/// Gives the state that results from a transition, for five transitions only: for example,
		/// Arrived gives WaitingAtLocation and Travel gives OnRoute. Cancel, Reject, Pending,
		/// Incomplete and every other transition give Other.
		/// </summary>
		public static ExecutionInstanceState ToExecutionInstanceState(this ExecutionInstanceTransition transition)
		{
			switch (transition)
			{
				case ExecutionInstanceTransition.Accept:
					return ExecutionInstanceState.Accepted;
				case ExecutionInstanceTransition.Arrived:
					return ExecutionInstanceState.WaitingAtLocation;
				case ExecutionInstanceTransition.Complete:
					return ExecutionInstanceState.Completed;
				case ExecutionInstanceTransition.StartWork:
					return ExecutionInstanceState.WorkStarted;
				case ExecutionInstanceTransition.Travel:
					return ExecutionInstanceState.OnRoute;
				default:
					return ExecutionInstanceState.Other;
			}
		}

		/// <summary>
		/// The survey workflow a transition opens; null for transitions that have none.
		/// </summary>
		public static MobileWorkflowType? ToMobileWorkflowType(this ExecutionInstanceTransition transition)
		{
			// Cancel, Abort and Reject all open the Reject workflow, and Complete opens
			// CompletedBefore. OffHold, Return and the two return-travel transitions have no case
			// and give null, so callers must check the result for null.
			switch (transition)
			{
				case ExecutionInstanceTransition.Accept:
					return MobileWorkflowType.Accept;
				case ExecutionInstanceTransition.Travel:
					return MobileWorkflowType.OnRoute;
				case ExecutionInstanceTransition.Arrived:
					return MobileWorkflowType.WaitingAtLocation;
				case ExecutionInstanceTransition.StartWork:
					return MobileWorkflowType.OnSite;
				case ExecutionInstanceTransition.Pending:
					return MobileWorkflowType.PendingCompletion;
				case ExecutionInstanceTransition.Complete:
					return MobileWorkflowType.CompletedBefore;
				case ExecutionInstanceTransition.Incomplete:
					return MobileWorkflowType.Incomplete;
				case ExecutionInstanceTransition.OnHold:
					return MobileWorkflowType.OnHold;
				case ExecutionInstanceTransition.Cancel:
				case ExecutionInstanceTransition.Abort:
				case ExecutionInstanceTransition.Reject:
					return MobileWorkflowType.Reject;
				default:
					return null;
			}
		}

		/// <summary>
		/// currentState may be null. A null state equals none of the values compared below, so with
		/// null, Cancel reads Cancel, StartWork reads StartWork and Travel reads Travel.
		/// </summary>
		public static string ToLocalisedString(this ExecutionInstanceTransition transition, JtExecutionInstanceStates? currentState)
		{
			switch (transition)
			{
				case ExecutionInstanceTransition.Accept:
					return Resources.Accept;
				case ExecutionInstanceTransition.Arrived:
					return Resources.Arrived;
				case ExecutionInstanceTransition.Cancel:
					// Cancel reads Reject while the job is Assigned or Accepted, and Abort once it
					// is Onroute, Workstarted or Waitingatlocation. In any other state, such as
					// Pendingcompletion, it reads Cancel.
					if (currentState == JtExecutionInstanceStates.Assigned || currentState == JtExecutionInstanceStates.Accepted)
					{
						return Resources.Reject;
					}
					if (currentState == JtExecutionInstanceStates.Onroute || currentState == JtExecutionInstanceStates.Workstarted ||
					    currentState == JtExecutionInstanceStates.Waitingatlocation)
					{
						return Resources.Abort;
					}
					return Resources.Cancel;
				case ExecutionInstanceTransition.Incomplete:
					return Resources.InComplete;
				case ExecutionInstanceTransition.OffHold:
					return Resources.OffHold;
				case ExecutionInstanceTransition.StartReturnTravel:
					return Resources.ReturnTravel;
				case ExecutionInstanceTransition.StopReturnTravel:
					return Resources.StopTravel;
				case ExecutionInstanceTransition.Pending:
					return Resources.PendingCompletion;
				case ExecutionInstanceTransition.Reject:
					return Resources.Reject;
				case ExecutionInstanceTransition.StartWork:
					// StartWork from Pendingcompletion is labelled RestartWork. From any other
					// state, or from null, it is labelled StartWork.
					if (currentState == JtExecutionInstanceStates.Pendingcompletion)
					{
						return Resources.RestartWork;
					}
					return Resources.StartWork;
				case ExecutionInstanceTransition.Travel:
					// Travel from Accepted reads OnRoute, and from any other state it reads
					// Travel.
					if (currentState == JtExecutionInstanceStates.Accepted)
					{
						return Resources.OnRoute;
					}
					return Resources.Travel;
				case ExecutionInstanceTransition.Complete:
					return Resources.Complete;
				case ExecutionInstanceTransition.OnHold:
					return Resources.OnHold;
				case ExecutionInstanceTransition.Return:
					return Resources.Return;
				default:
					// Transitions with no case, such as Abort, show their unlocalised member name.
					return transition.ToString();
			}
		}

		/// <summary>
		/// Any state with no case, including Other, falls through to its member name.
		/// </summary>
		public static string ToLocalisedString(this ExecutionInstanceState state)
		{
			switch (state)
			{
				case ExecutionInstanceState.Accepted:
					return Resources.Accepted;
				case ExecutionInstanceState.Assigned:
					return Resources.Assigned;
				case ExecutionInstanceState.Cancelled:
					return Resources.Cancelled;
				case ExecutionInstanceState.Completed:
					return Resources.Completed;
				case ExecutionInstanceState.Incompleted:
					// Incompleted uses the same InComplete resource as the Incomplete transition.
					return Resources.InComplete;
				case ExecutionInstanceState.OnRoute:
					return Resources.OnRoute;
				case ExecutionInstanceState.PendingCompletion:
					return Resources.PendingCompletion;
				case ExecutionInstanceState.WaitingAtLocation:
					return Resources.WaitingAtLocation;
				case ExecutionInstanceState.WorkStarted:
					return Resources.WorkStarted;
				default:
					return state.ToString();
			}
		}

		/// <summary>
		/// Gives the same labels as the method above but takes the Jt state directly, so callers
		/// need not convert it first. States with no case, such as OnHold, leave the switch and
		/// reach the final return.
		/// </summary>
		public static string ToLocalisedString(this JtExecutionInstanceStates? state)
		{
			if (state.HasValue)
			{
				switch (state.Value)
				{
					case JtExecutionInstanceStates.Accepted:
						return Resources.Accepted;
					case JtExecutionInstanceStates.Assigned:
						return Resources.Assigned;
					case JtExecutionInstanceStates.Cancelled:
						return Resources.Cancelled;
					case JtExecutionInstanceStates.Completed:
						return Resources.Completed;
					case JtExecutionInstanceStates.Incompleted:
						return Resources.InComplete;
					case JtExecutionInstanceStates.Onroute:
						return Resources.OnRoute;
					case JtExecutionInstanceStates.Pendingcompletion:
						return Resources.PendingCompletion;
					case JtExecutionInstanceStates.Waitingatlocation:
						return Resources.WaitingAtLocation;
					case JtExecutionInstanceStates.Workstarted:
						return Resources.WorkStarted;
				}
			}

			// Reached for null or for a state with no case. A nullable with no value returns an
			// empty string from ToString; otherwise the member name is returned, for example
			// "OnHold".
			return state.ToString();
		}
	}
}
