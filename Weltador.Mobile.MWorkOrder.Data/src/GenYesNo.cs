/*
 * Yes is tagged Y and is 0; No is tagged N and is 1.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
	public enum GenYesNo : int
	{
		[ServerValue("Y")]
		Yes = 0,
		[ServerValue("N")]
		No = 1
	}
}
