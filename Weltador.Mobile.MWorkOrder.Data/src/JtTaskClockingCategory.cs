/*
 * Two categories: Travel is 0 and is the default value, and Work is 1.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
	public enum JtTaskClockingCategory
	{
		Travel,
		Work
	}
}
