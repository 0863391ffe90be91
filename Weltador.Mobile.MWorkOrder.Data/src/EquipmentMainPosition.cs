/*
 * No is tagged with server value N and is 0; Yes is tagged with Y and is 1.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
	public enum EquipmentMainPosition : int
	{
		[ServerValue("N")]
		No = 0,
		[ServerValue("Y")]
		Yes = 1
	}
}
