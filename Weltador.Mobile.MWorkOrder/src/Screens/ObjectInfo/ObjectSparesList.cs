/*
 * Lists the spare parts of an object and opens the one chosen. OnCreate sets the title and calls
 * Resolver.BuildUp, which injects the list data, UI controller and navigation service. OnStart
 * loads the spares for the object whose contract and code come from the intent's object parameter.
 * Selecting an item opens ObjectSpareTabs for that spare part.
 */
using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Lists.ObjectDetails;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.ObjectInfo
{
    /// <summary>
    /// The spare parts of an object; choosing one opens the spare part.
    /// </summary>
    [Activity]
    public class ObjectSparesList : SummaryListActivity<ObjectSparesListData, ObjectSparesSummary>
    {
        /// <summary>
        /// Injected by Initialize and used only when a spare is selected.
        /// </summary>
        private INavigationService _navigationService;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.Spares;
            // Runs Initialize; ListData must be set before OnStart loads it.
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(ObjectSparesListData listData, IUiController uiController, INavigationService navigationService)
        {
            base.Initialize(uiController);
            _navigationService = navigationService;
            ListData = listData;
        }

        protected override async void OnStart()
        {
            base.OnStart();
            var navParam = NavigationHelper.GetNavigationParameter<ObjectNavParam>(Intent);
            // The object is identified by the pair of contract and code, passed in that order.
            await ListData.LoadAsync(navParam.MchContract, navParam.MchCode);
        }

        protected override void OnItemSelected(ObjectSparesSummary item)
        {
            // The spare part parameter is built from the spare's id and its own contract, not from
            // the object's contract.
            _navigationService.NavigateTo<ObjectSpareTabs, SparePartNavParam>(SparePartNavParam.FromPart(item.ObjectSpare.SpareId, item.ObjectSpare.SpareContract));
        }
    }
}
