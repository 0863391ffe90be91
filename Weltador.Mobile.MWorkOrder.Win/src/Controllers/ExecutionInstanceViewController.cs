/*
 * Turns an execution-instance action type into a newly created view control, so each call yields a
 * fresh instance rather than a shared one. Action types with no case fall back to an empty
 * UserControl. Every historical request also gets an empty control, whatever its type.
 */
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.Win.Views.TaskActions;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Unity;
using Windows.UI.Xaml.Controls;
using Weltador.Mobile.MWorkOrder.Win.Views.WoActions;

namespace Weltador.Mobile.MWorkOrder.Win.Controllers
{
	public class ExecutionInstanceViewController : IExecutionInstanceViewController
	{
		public UserControl GetExecutionInstanceControl(ExecutionInstanceActionType type)
		{
			switch (type)
			{
				case ExecutionInstanceActionType.Materials:
					return new Materials();
				case ExecutionInstanceActionType.Expenses:
					return new Expenses();
				case ExecutionInstanceActionType.TaskSteps:
					return new TaskStep();
				case ExecutionInstanceActionType.Returns:
					return new Returns();
				case ExecutionInstanceActionType.PurchaseRequest:
					return new PurchaseRequest();
				// Reservation maps to the PoReceipts view, so the view's name and the enum member
				// differ.
				case ExecutionInstanceActionType.Reservation:
					return new PoReceipts();
				case ExecutionInstanceActionType.Journal:
					return new Journal();
				case ExecutionInstanceActionType.LinkedTasks:
					return new LinkedTask();
				case ExecutionInstanceActionType.Time:
					return new TimeReport();
				case ExecutionInstanceActionType.Questionnaires:
					return new Questionnaire();
				case ExecutionInstanceActionType.Pictures:
					return new Pictures();
				case ExecutionInstanceActionType.Reporting:
					return new ReportView();
				case ExecutionInstanceActionType.Measures:
					return new Measurement();
				case ExecutionInstanceActionType.DocumentManagement:
					return new DocumentManagement();
				// An action type with no case yields a blank control rather than an exception, so
				// the caller shows an empty area for it.
				default:
					return new UserControl();
			}
		}

		/// <summary>
		/// The type is ignored and an empty control is always returned.
		/// </summary>
		public UserControl GetHistoricalExecutionInstanceControl(ExecutionInstanceActionType type)
		{
			return new UserControl();
		}
	} 
}
