/*
 * Each state's server tag matches its member name: Active is 0, Hidden is 1 and Blocked is 2.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
	public enum ItemClassStates : int
	{
		[ServerValue("Active")]
		Active = 0,
		[ServerValue("Hidden")]
		Hidden = 1,
		[ServerValue("Blocked")]
		Blocked = 2
	}
}
