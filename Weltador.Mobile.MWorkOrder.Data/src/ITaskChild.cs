/*
 * Exposes a read-only long TaskSeq for implementing types.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
	public interface ITaskChild
	{
		long TaskSeq { get; }
	}
}
