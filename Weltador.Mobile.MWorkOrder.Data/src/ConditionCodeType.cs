/*
 * Two members in declaration order: DefCondCode is 0 and is the enum's default value, and
 * NotDefCondCode is 1.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
	public enum ConditionCodeType
	{
		DefCondCode,
		NotDefCondCode
	}
}
