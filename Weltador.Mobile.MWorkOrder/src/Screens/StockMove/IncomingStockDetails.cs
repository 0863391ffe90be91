/*
 * Shows a form for receiving one incoming stock item, keyed by the StockMoveNavParam in the
 * launching intent. OnCreate sets up the form, lets Unity inject the form data, then loads the
 * item.
 */
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework;
using WelriVio.UI.Forms;
using WelriVio.UI.Helpers;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.StockMove
{
    [Activity]
    public class IncomingStockDetails : FormActivity<IncomingStockDetailFormData>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            GoBackOnSave = true;
            Title = Localisation.Properties.Resources.ReceiveIncomingStock;

            SetContentView(Resource.Layout.default_form);
            // Unity's BuildUp runs the [InjectionMethod] Initialize on this instance. FormData is
            // assigned there, so LoadData must come after this call.
            Resolver.BuildUp(this);

            // LoadData is not awaited. OnCreate returns once LoadData reaches its first incomplete
            // await, and the form data is filled in after that.
            LoadData();
        }

        [InjectionMethod]
        public void Initialize(IncomingStockDetailFormData formData)
        {
            FormData = formData;
        }

        private async Task LoadData()
        {
            var param = NavigationHelper.GetNavigationParameter<StockMoveNavParam>(Intent);
            // Without a navigation parameter nothing is loaded, and the form shows FormData as it
            // was injected.
            if (param != null)
            {
                await FormData.LoadInventoryInTransitAsync(param.ActivitySeq, param.ConfigurationId, param.Contract, param.EngChgLevel, param.LocationNo, param.LotBatchNo, param.PartNo, param.SerialNo, param.WaivDevRejNo);
            }
        }
    }
}
