/*
 * Shows one outgoing transport task line as a form, with an Execute action that is always shown.
 * The line is loaded from the LineNo and TransportTaskId in the launching intent's
 * StockMoveNavParam. Execute runs the form data's stock command and then closes the screen.
 */
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using WelriVio.UI.Forms;
using WelriVio.UI.Helpers;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.StockMove
{
    [Activity]
    public class OutgoingStockDetails : FormActivity<OutgoingStockDetailFormData>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.OutgoingStockDetails;

            SetContentView(Resource.Layout.default_form);
            // Initialize assigns FormData here. The Execute handler and LoadData both depend on
            // this call coming first.
            Resolver.BuildUp(this);
            GoBackOnSave = true;

            AddActionMenuItem(new ActionMenuItem(Localisation.Properties.Resources.Execute)
            {
                ShowAsAction = ShowAsAction.Always,
                OnSelected = async (item, menuItem) =>
                {
                    // Finish runs only after the command completes. If ExecuteStockCommand throws,
                    // the exception surfaces inside this async lambda and Finish is skipped.
                    await FormData.ExecuteStockCommand();
                    Finish();
                },
            });

            LoadData();
        }

        [InjectionMethod]
        public void Initialize(OutgoingStockDetailFormData formData)
        {
            FormData = formData;
        }

        private async Task LoadData()
        {
            var param = NavigationHelper.GetNavigationParameter<StockMoveNavParam>(Intent);
            if (param != null)
            {
                await FormData.LoadOutgoingTransportTaskAsync(param.LineNo, param.TransportTaskId);
            }
        }
    }
}
