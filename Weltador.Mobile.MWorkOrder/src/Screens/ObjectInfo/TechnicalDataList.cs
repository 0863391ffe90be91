/*
 * Shows an object's technical data values, which are numeric or alphanumeric, and opens the detail
 * screen that matches the chosen kind. OnCreate sets the title and calls Resolver.BuildUp, which
 * injects the list data and navigation service and installs an adapter that asks the list data for
 * each item's summary definition. OnStart loads the values for the object's contract and code
 * taken from the intent. Selection dispatches on the summary's subtype.
 */
using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Lists;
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
    /// The technical data of an object; choosing a value opens it.
    /// </summary>
    [Activity]
    public class TechnicalDataList : SummaryListActivity<TechnicalDataListData, ObjectTechnicalSummary>
    {
        /// <summary>
        /// Set by Initialize and used only in OnItemSelected.
        /// </summary>
        private INavigationService _navigationService;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.TechnicalData;
            // Runs Initialize, which sets ListData and the adapter before OnStart loads.
            Resolver.BuildUp(this);
        }

        /// <summary>
        /// No UI controller is injected here, unlike the other list screens.
        /// </summary>
        [InjectionMethod]
        public void Initialize(TechnicalDataListData listData, INavigationService navigationService)
        {
            _navigationService = navigationService;
            ListData = listData;
            // The list holds numeric and alphanumeric values, each shown with the list data's definition for its kind
            // (ObjectTechnicalSummary is abstract and has no summary layout of its own, so the base Initialize is not called).
            Adapter = new ItemSummaryAdapter(listData);
        }

        protected override async void OnStart()
        {
            base.OnStart();
            var navParam = NavigationHelper.GetNavigationParameter<ObjectNavParam>(Intent);
            await ListData.LoadData(navParam.MchContract, navParam.MchCode);
        }

        /// <summary>
        /// Other subtypes match neither branch, so selecting them does nothing.
        /// </summary>
        protected override void OnItemSelected(ObjectTechnicalSummary item)
        {
            if (item is ObjectTechnicalNumericSummary numeric)
            {
                // Both branches pass the spec number, attribute, description and the list data's
                // Approved value; only the target detail screen differs.
                _navigationService.NavigateTo<ObjectTechnicalNumericSummaryDetail, ObjectTechnicalSummaryNavParam>(ObjectTechnicalSummaryNavParam.From(
                    numeric.ObjectTechnical.TechnicalSpecNo, numeric.ObjectTechnical.Attribute, numeric.Description, ListData.Approved));
            }
            else if (item is ObjectTechnicalAlphaSummary alpha)
            {
                _navigationService.NavigateTo<ObjectTechnicalAlphaSummaryDetail, ObjectTechnicalSummaryNavParam>(ObjectTechnicalSummaryNavParam.From(
                    alpha.ObjectTechnical.TechnicalSpecNo, alpha.ObjectTechnical.Attribute, alpha.Description, ListData.Approved));
            }
        }

        /// <summary>
        /// Picks a summary definition for each item from the list data, so that numeric and
        /// alphanumeric rows can use different layouts.
        /// </summary>
        private sealed class ItemSummaryAdapter : SummaryListAdapter<ObjectTechnicalSummary>
        {
            private readonly TechnicalDataListData _listData;

            public ItemSummaryAdapter(TechnicalDataListData listData)
            {
                _listData = listData;
            }

            protected override SummaryDef GetSummaryDefForItem(ObjectTechnicalSummary item) => _listData.GetSummaryDefForItem(item);
        }
    }
}
