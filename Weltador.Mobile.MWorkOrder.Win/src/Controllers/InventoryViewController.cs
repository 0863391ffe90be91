/*
 * Turns an inventory action type into a newly created view control, with a fresh instance per
 * call. Any action type without a case yields an empty UserControl.
 */
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.Win.Views.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Controllers
{
	public class InventoryViewController : IInventoryViewController
	{
		public UserControl GetInventoryControl(InventoryActionType type)
		{
			switch (type)
			{
				case InventoryActionType.IncomingStock:
					return new IncomingStock();
				case InventoryActionType.IncomingTransportTasks:
					return new IncomingTransportTasks();
				case InventoryActionType.OutgoingStock:
					return new OutgoingStock();
				case InventoryActionType.AddTransportTask:
					return new AddTransportTask();
				case InventoryActionType.PlannedIncomingTasks:
					// This case builds the view class whose name carries the UserControl suffix.
					return new PlannedIncomingTasksUserControl();
				case InventoryActionType.UnplannedOutgoingStock:
					return new UnplannedOutgoingStock();
				case InventoryActionType.UnplannedIncomingStock:
					return new UnplannedIncomingStock();
				default:
					// An action type with no case yields a blank control instead of throwing.
					return new UserControl();
			}
		}
	}
}
