/*
 * Turns work order and pool task filter values into display text, and server filter codes back
 * into filters. Each extension method is a switch over one enum that returns a string from the
 * localised Resources. Where a method has a default branch, members it doesn't list fall back to
 * their enum name. PriorityFilter holds a priority id that is set once in its constructor.
 */
using Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
	/// <summary>
	/// Wraps a single priority id. The private setter means only this class can change it, and only
	/// the constructor sets it.
	/// </summary>
	public class PriorityFilter
	{
		public PriorityFilter(string priorityId)
		{
			this.PriorityId = priorityId;
		}

		public string PriorityId { get; private set; }
	}

	public static class WorkOrderFilterExtensionMethods
	{
		/// <summary>
		/// Display label for a pool task filter.
		/// </summary>
		public static string ToLocalisedString(this PoolTaskFilter filter)
		{
			switch (filter)
			{
				// All shows the None text rather than a label of its own, and the work order
				// version below does the same.
				case PoolTaskFilter.All:
					return Resources.None;
				case PoolTaskFilter.Overdue:
					return Resources.OverdueWorkOrders;
				case PoolTaskFilter.Today:
					return Resources.TodaysWorkOrders;
				case PoolTaskFilter.Tomorrow:
					return Resources.TomorrowsWorkOrders;
				case PoolTaskFilter.Future:
					return Resources.FutureWorkOrders;
				case PoolTaskFilter.PriorityHigh:
					return Resources.HighPriorityWorkOrders;
				case PoolTaskFilter.PriorityMedium:
					return Resources.MediumPriorityWorkOrders;
				case PoolTaskFilter.PriorityLow:
					return Resources.LowPriorityWorkOrders;
				case PoolTaskFilter.PriorityNone:
					return Resources.NoPriorityWorkOrders;
				case PoolTaskFilter.Reactive:
					return Resources.Reactive;
				case PoolTaskFilter.PreventiveMaintenance:
					return Resources.PreventiveMaintenance;
				// Any member not named above is shown by its enum name as written in code, so that
				// text is not localised.
				default:
					return filter.ToString();
			}
		}

		/// <summary>
		/// Work order filters add Pool, the eight states, ServiceOrder, BudgetedTime, the readiness
		/// filters, Deviated and the two activity kinds to the pool filter set. Members shared by
		/// both enums return the same resource text.
		/// </summary>
		public static string ToLocalisedString(this WorkOrderFilter filter)
		{
			switch (filter)
			{
				case WorkOrderFilter.All:
					return Resources.None;
				case WorkOrderFilter.Pool:
					return Resources.PoolWork;
				case WorkOrderFilter.Overdue:
					return Resources.OverdueWorkOrders;
				case WorkOrderFilter.Today:
					return Resources.TodaysWorkOrders;
				case WorkOrderFilter.Tomorrow:
					return Resources.TomorrowsWorkOrders;
				case WorkOrderFilter.Future:
					return Resources.FutureWorkOrders;
				case WorkOrderFilter.PriorityHigh:
					return Resources.HighPriorityWorkOrders;
				case WorkOrderFilter.PriorityMedium:
					return Resources.MediumPriorityWorkOrders;
				case WorkOrderFilter.PriorityLow:
					return Resources.LowPriorityWorkOrders;
				case WorkOrderFilter.PriorityNone:
					return Resources.NoPriorityWorkOrders;
				case WorkOrderFilter.Accepted:
					return Resources.Accepted;
				case WorkOrderFilter.Assigned:
					return Resources.Assigned;
				case WorkOrderFilter.OnRoute:
					return Resources.OnRoute;
				case WorkOrderFilter.WaitingAtLocation:
					return Resources.WaitingAtLocation;
				case WorkOrderFilter.PendingCompletion:
					return Resources.PendingCompletion;
				case WorkOrderFilter.WorkStarted:
					return Resources.WorkStarted;
				case WorkOrderFilter.Completed:
					return Resources.Completed;
				case WorkOrderFilter.InCompleted:
					return Resources.InComplete;
				case WorkOrderFilter.Reactive:
					return Resources.Reactive;
				// Preventive maintenance uses the PreventiveMaintenance text here, whereas
				// FilterTitle shows PmWorkOrders for it.
				case WorkOrderFilter.PreventiveMaintenance:
					return Resources.PreventiveMaintenance;
				case WorkOrderFilter.ServiceOrder:
					return Resources.ServiceOrder;
				case WorkOrderFilter.BudgetedTime:
					return Resources.BudgetedTime;
				case WorkOrderFilter.ReadyToStart:
					return Resources.ReadyToStart;
				case WorkOrderFilter.NotReadyToStart:
					return Resources.NotReadyToStart;
				case WorkOrderFilter.Deviated:
					return Resources.Deviated;
				case WorkOrderFilter.WorkTrainingActivity:
					return Resources.WorkTrainingActivity;
				case WorkOrderFilter.AdministrationActivity:
					return Resources.AdministrationActivity;
				default:
					return filter.ToString();
			}
		}

		/// <summary>
		/// Maps a server filter code to its filter by exact, case-sensitive match. For example,
		/// "DATE_TODAY" gives Today, but "date_today", null or any unknown code gives null. Only
		/// the date, priority and state filters have codes, and Future has none.
		/// </summary>
		public static WorkOrderFilter? FromStringValue(this string value)
		{
			switch (value)
			{
				case "DATE_OVER":
					return WorkOrderFilter.Overdue;
				case "DATE_TODAY":
					return WorkOrderFilter.Today;
				case "DATE_TOMORROW":
					return WorkOrderFilter.Tomorrow;
				case "PRIORITY_HIGH":
					return WorkOrderFilter.PriorityHigh;
				case "PRIORITY_LOW":
					return WorkOrderFilter.PriorityLow;
				case "PRIORITY_MED":
					return WorkOrderFilter.PriorityMedium;
				case "PRIORITY_NO":
					return WorkOrderFilter.PriorityNone;
				case "STATE_ACC":
					return WorkOrderFilter.Accepted;
				case "STATE_AS":
					return WorkOrderFilter.Assigned;
				case "STATE_OR":
					return WorkOrderFilter.OnRoute;
				case "STATE_WAL":
					return WorkOrderFilter.WaitingAtLocation;
				case "STATE_PC":
					return WorkOrderFilter.PendingCompletion;
				case "STATE_WS":
					return WorkOrderFilter.WorkStarted;
				case "STATE_CO":
					return WorkOrderFilter.Completed;
				case "STATE_IC":
					return WorkOrderFilter.InCompleted;
			}

			return null;
		}

		/// <summary>
		/// Gives the group heading a filter is listed under. The eight states go under State,
		/// Reactive and preventive maintenance under work order type, Overdue, Today and Tomorrow
		/// under scheduled start date, and the four priorities under Priority. Every other filter,
		/// Future and Pool included, goes under Other.
		/// </summary>
		public static string CategoryLabel(this WorkOrderFilter filter)
		{
			switch (filter)
			{
				case WorkOrderFilter.Assigned:
				case WorkOrderFilter.Accepted:
				case WorkOrderFilter.OnRoute:
				case WorkOrderFilter.WaitingAtLocation:
				case WorkOrderFilter.WorkStarted:
				case WorkOrderFilter.PendingCompletion:
				case WorkOrderFilter.Completed:
				case WorkOrderFilter.InCompleted:
					return Resources.State;
				case WorkOrderFilter.Reactive:
				case WorkOrderFilter.PreventiveMaintenance:
					return Resources.WorkOrderType;
				case WorkOrderFilter.Overdue:
				case WorkOrderFilter.Today:
				case WorkOrderFilter.Tomorrow:
					return Resources.ScheduledStartDate;
				case WorkOrderFilter.PriorityHigh:
				case WorkOrderFilter.PriorityMedium:
				case WorkOrderFilter.PriorityLow:
				case WorkOrderFilter.PriorityNone:
					return Resources.Priority;
				default:
					return Resources.Other;
			}
		}

		/// <summary>
		/// Gives a short title for a filter. Only seven members have their own text. The others,
		/// including High, Medium and Low priority, return their unlocalised enum name.
		/// </summary>
		public static string FilterTitle(this WorkOrderFilter filter)
		{
			switch (filter)
			{
				case WorkOrderFilter.Overdue:
					return Resources.Overdue;
				case WorkOrderFilter.Today:
					return Resources.Today;
				case WorkOrderFilter.Tomorrow:
					return Resources.Tomorrow;
				case WorkOrderFilter.Future:
					return Resources.Future;
				case WorkOrderFilter.Reactive:
					return Resources.Reactive;
				case WorkOrderFilter.PreventiveMaintenance:
					return Resources.PmWorkOrders;
				case WorkOrderFilter.PriorityNone:
					return Resources.NoPriority;
				default:
					return filter.ToString();
			}
		}
	}
}
