/*
 * InventoryPart is tagged Y and is 0; NonInventoryPart is tagged N and is 1.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
	public enum InventoryFlag : int
	{
		[ServerValue("Y")]
		InventoryPart = 0,
		[ServerValue("N")]
		NonInventoryPart = 1
	}
}
