/*
 * Gives the localised label for each operation transition: Cancel, Complete, Start, ClockIn,
 * OnHold and ClockOut.
 */
using Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
	public static class OperationStateExtensions
	{
		public static string ToLocalisedString(this OperationTransition transition)
		{
			switch (transition)
			{
				case OperationTransition.Cancel:
					return Resources.Cancel;
				case OperationTransition.Complete:
					return Resources.Complete;
				case OperationTransition.Start:
					return Resources.Start;
				case OperationTransition.ClockIn:
					return Resources.ClockIn;
				case OperationTransition.OnHold:
					return Resources.OnHold;
				case OperationTransition.ClockOut:
					return Resources.ClockOut;
				default:
					// A transition with no case shows its raw member name instead of translated
					// text.
					return transition.ToString();
			}
		}
	}
}
