/*
 * Shows the detail form for one stock part as a tab. After the base setup, OnCreate asks the Unity
 * resolver to build the object up, which runs the [InjectionMethod] Initialize with its
 * dependencies. Initialize creates the form data, reads the contract and part number from the
 * tab's navigation arguments, and loads the details asynchronously.
 */
using Android.Views;

using WelriVio.UI.Helpers;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using WelriVio.Framework.UI;
using Unity;

using Weltador.Mobile.MWorkOrder.Core.Forms.StockDetails;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.UI.Services;
using Android.OS;

namespace Weltador.Mobile.MWorkOrder.Screens.Stock
{
    public class StockDetail : FormTab<StockDetailFormData>
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Resolver.BuildUp(this);
        }

        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated without attaching to the container; the tab host handles attachment.
            return inflater.Inflate(Resource.Layout.FormStockDetailTab, container, false);
        }

        [InjectionMethod]
        public async void Initialize(IDataHandler data, IUiController uiController)
        {
            FormData = new StockDetailFormData(data, uiController);

            // The StockNavParam put into the arguments by the caller supplies the key for the
            // load.
            var navParam = NavigationHelper.GetNavigationParameter<StockNavParam>(Arguments);
            await FormData.LoadDataAsync(navParam.Contract, navParam.PartNo);
        }
    }
}
