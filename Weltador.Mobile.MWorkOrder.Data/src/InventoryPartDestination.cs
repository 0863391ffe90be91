/*
 * MoveToTransit is tagged Y and is 0; MoveToInventory is tagged N and is 1.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
	public enum InventoryPartDestination : int
	{
		[ServerValue("Y")]
		MoveToTransit = 0,
		[ServerValue("N")]
		MoveToInventory = 1
	}
}
