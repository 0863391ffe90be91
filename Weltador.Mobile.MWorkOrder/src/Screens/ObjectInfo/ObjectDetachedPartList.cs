/*
 * Shows the detached parts of a spare part as a summary list tab. OnCreate calls Resolver.BuildUp,
 * which runs the injection method Initialize with the data handler, UI controller, navigation
 * service and list data. Initialize stores these, sets ListData and starts LoadData. LoadData
 * reads the SparePartNavParam from the fragment Arguments and loads the list by part number and
 * contract.
 */
using Android.OS;
using Android.Views;
using Weltador.Mobile.MWorkOrder.Core.Forms.ObjectDetails;
using Weltador.Mobile.MWorkOrder.Core.Lists;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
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
    public class ObjectDetachedPartList : SummaryListTab<DetachedPartListData, DetachedPartSummary>
    {
        private IDataHandler _data;
        private WelriVio.UI.Services.INavigationService _navigationService;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // BuildUp runs Initialize, so ListData and the injected fields are set only after this
            // call returns.
            Resolver.BuildUp(this);
        }
        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.list_summary_layout, container, false);
        }

        [InjectionMethod]
        public void Initialize(IDataHandler data, IUiController uiController, WelriVio.UI.Services.INavigationService navigationService, DetachedPartListData listData)
        {
            base.Initialize(uiController);
            _data = data;
            _navigationService = navigationService;
            ListData = listData;
            LoadData();
        }

        /// <summary>
        /// Async void, so Initialize returns before the list has loaded and no caller can await it.
        /// </summary>
        public async void LoadData()
        {
            var navParams = NavigationHelper.GetNavigationParameter<SparePartNavParam>(Arguments);
            // With no navigation parameter in Arguments, ListData stays unloaded.
            if (navParams != null)
            {
                await ListData.LoadData(navParams.PartNo, navParams.Contract);
            }
        }
    }
}
