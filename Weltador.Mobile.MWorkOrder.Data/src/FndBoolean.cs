/*
 * False is 0 and True is 1, in declaration order.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
	public enum FndBoolean : int {
		False,
		True
	}
}
