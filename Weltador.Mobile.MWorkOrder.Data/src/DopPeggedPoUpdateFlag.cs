/*
 * Six members in declaration order, from Planned at 0 through Received at 5.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
	public enum DopPeggedPoUpdateFlag
	{
		Planned,
		Stopped,
		Released,
		Confirmed,
		Arrived,
		Received
	}
}
