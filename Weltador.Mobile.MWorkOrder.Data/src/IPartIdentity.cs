/*
 * Five read-only strings, PartNo through ConditionCode, that implementing types must expose.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
	public interface IPartIdentity
	{
		string PartNo { get; }
		string LbNo { get; }
		string SerialNo { get; }
		string ConfigurationId { get; }
		string ConditionCode { get; }
	}
}
