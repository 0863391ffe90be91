/*
 * Shows the form for adding a transport task: dependency injection supplies the form data through
 * Initialize, and a new task is loaded only when no earlier form state was restored.
 */
using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework;
using WelriVio.UI.Forms;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.StockMove
{
	[Activity]
	public class AddTransportTask : FormActivity<AddTransportTaskFormData>
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			Title = Localisation.Properties.Resources.AddTransportTask;
			GoBackOnCancel = true;
			GoBackOnSave = true;
			
			SetContentView(Resource.Layout.AddTransportTask);

			// Must run before the FormData call below, because Initialize is what sets FormData.
			Resolver.BuildUp(this);
			
			if (!RestoredFormData)
			{
				FormData.LoadNewTransportTask();
			}
		}

		[InjectionMethod]
		public void Initialize(AddTransportTaskFormData addTransportTaskFormData)
		{
			FormData = addTransportTaskFormData;
		}
	}
}
