/*
 * Five sources, NONE through OBJECT_TYPE; NONE is zero and so is the default value.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
	public enum ItemClassSource
	{
		NONE,
		MANUAL,
		EQUIPMENT,
		PART,
		OBJECT_TYPE
	}
}
