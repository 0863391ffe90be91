/*
 * Exposes a read-only long WoNo for implementing types.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
	public interface IWorkOrderChild
	{
		long WoNo { get; }
	}
}
