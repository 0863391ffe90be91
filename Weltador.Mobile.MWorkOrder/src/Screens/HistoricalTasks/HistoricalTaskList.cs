/*
 * Shows historical task summaries for the execution instances named by a navigation parameter.
 * OnCreate sets the title, lets the container call Initialize, and then builds the adapter from
 * SummaryDef. Each OnStart reloads ListData with that parameter while the progress bar is visible.
 */
using System.Threading.Tasks;

using Android.App;
using Android.OS;
using Android.Views;

using WelriVio.UI;
using WelriVio.UI.Helpers;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;
using Unity;

using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Core.Lists.HistoricalTasks;

namespace Weltador.Mobile.MWorkOrder.Screens.HistoricalTasks
{
    [Activity]
    class HistoricalTaskList : SummaryListActivity<HistoricalTaskListData, HistoricalTaskSummary>
    {
        private INavigationService _navigationService;
        /// <summary>
        /// Taken from the activity's Intent during injection and reused for every reload on start.
        /// </summary>
        private HistoricalExecutionInstancesNavParam _navParam;

        /// <summary>
        /// BuildUp runs the injection method, which sets ListData and the navigation parameter
        /// before the adapter is created.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.HistoricalWorkOrder;
            Resolver.BuildUp(this);
            Adapter = new SummaryListAdapter<HistoricalTaskSummary>
            {
                SummaryDef = SummaryDef
            };
        }

        [InjectionMethod]
        public void Initialize(HistoricalTaskListData listData, IUiController uiController, INavigationService navigationService)
        {
            Initialize(uiController);
            ListData = listData;
            _navigationService = navigationService;
            _navParam = NavigationHelper.GetNavigationParameter<HistoricalExecutionInstancesNavParam>(Intent);
        }

        /// <summary>
        /// Async void; reloads on every start with the progress bar shown, and hides it again
        /// once loading ends.
        /// </summary>
        protected override async void OnStart()
        {
            base.OnStart();
            await LoadData();
        }

        private async Task LoadData()
        {
            ProgressBar.Visibility = ViewStates.Visible;
            try
            {
                // ListData fills itself from the parameter, so this method only manages the
                // progress bar around the load.
                await ListData.LoadData(_navParam);
            }
            finally
            {
                // Runs in finally so the bar is hidden even when the load throws, though the
                // exception still reaches the async void OnStart.
                ProgressBar.Visibility = ViewStates.Gone;
            }
        }
    }
}
