/*
 * Twenty-three connected-object kinds, numbered explicitly from 0 to 22. Each carries a
 * ServerValue tag spelled exactly like its member name. Because both the number and the tag are
 * written out, reordering the members changes neither. The tag, not the member name, holds the
 * server spelling, so renaming a member leaves its tag unchanged.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
	public enum JtConnectedObject : int
	{
		[ServerValue("EquipmentObject")]
		EquipmentObject = 0,
		[ServerValue("LinastLinearAsset")]
		LinastLinearAsset = 1,
		[ServerValue("ToolEquipment")]
		ToolEquipment = 2,
		[ServerValue("PlantObject")]
		PlantObject = 3,
		[ServerValue("CmpuntExecution")]
		CmpuntExecution = 4,
		[ServerValue("CmpuntCompatibleUnit")]
		CmpuntCompatibleUnit = 5,
		[ServerValue("CmpuntWorkList")]
		CmpuntWorkList = 6,
		[ServerValue("TaskTemplate")]
		TaskTemplate = 7,
		[ServerValue("TaskTemplateRole")]
		TaskTemplateRole = 8,
		[ServerValue("VimSerial")]
		VimSerial = 9,
		[ServerValue("PmAction")]
		PmAction = 10,
		[ServerValue("MxEventTaskCard")]
		MxEventTaskCard = 11,
		[ServerValue("CustomerOrderLine")]
		CustomerOrderLine = 12,
		[ServerValue("CroLine")]
		CroLine = 13,
		[ServerValue("SerialOrderHistWork")]
		SerialOrderHistWork = 14,
		[ServerValue("DeliveryWorkList")]
		DeliveryWorkList = 15,
		[ServerValue("JtTask")]
		JtTask = 16,
		[ServerValue("ServiceQuotation")]
		ServiceQuotation = 17,
		[ServerValue("DeliveryStructure")]
		DeliveryStructure = 18,
		[ServerValue("JtTaskSrvQuo")]
		JtTaskSrvQuo = 19,
		[ServerValue("PmActionCalendarOperation")]
		PmActionCalendarOperation = 20,
		[ServerValue("PmActionCalendarPlan")]
		PmActionCalendarPlan = 21,
		[ServerValue("JtTaskStep")]
		JtTaskStep = 22
	}
}
