/*
 * Shows the details of one spare part in a single-pane form tab. OnCreate calls Resolver.BuildUp,
 * which runs the injection method Initialize. Initialize builds an ObjectSpareFormData from the
 * data handler and UI controller. It then loads that form data with the contract and part number
 * taken from the SparePartNavParam in the fragment Arguments.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Weltador.Mobile.MWorkOrder.Core.Forms.ObjectDetails;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.ObjectInfo
{
    public class ObjectSpareDetail : FormTab<ObjectSpareFormData>
    {
        private IDataHandler _dataHandler;
        private IUiController _uiController;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Resolver.BuildUp(this);
        }

        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.single_pane_formtab_layout, container, false);
        }

        [InjectionMethod]
        public void Initialize(IDataHandler data, IUiController uiController)
        {
            _dataHandler = data;
            _uiController = uiController;
            // The form data is constructed here from the injected handler and controller, not
            // resolved from the container.
            FormData = new ObjectSpareFormData(_dataHandler, _uiController);
            // The parameter is used with no null check, so Arguments must carry a
            // SparePartNavParam when BuildUp runs.
            var navParam = NavigationHelper.GetNavigationParameter<SparePartNavParam>(Arguments);
            // Contract comes first here, while the detached-part list passes part number first.
            FormData.LoadData(navParam.Contract, navParam.PartNo);
        }
    }
}
