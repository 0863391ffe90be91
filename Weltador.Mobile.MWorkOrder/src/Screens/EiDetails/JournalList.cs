/*
 * Shows a work task's journal entries as a summary list. OnCreate sets the title and calls
 * Resolver.BuildUp, which runs the injection method to supply the list data and UI controller.
 * OnStart then reads the execution-instance navigation parameter from the intent and loads the
 * entries for that task and execution instance.
 */
using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Helpers;
using WelriVio.UI.Summaries;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.EiDetails
{
    /// <summary>
    /// The journal entries of a work task.
    /// </summary>
    [Activity]
    public class JournalList : SummaryListActivity<JournalsListData, JournalSummary>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.Journal;
            // BuildUp runs the [InjectionMethod] Initialize, so ListData is set here, before
            // OnStart uses it.
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(JournalsListData listData, IUiController uiController)
        {
            base.Initialize(uiController);
            ListData = listData;
        }

        protected override async void OnStart()
        {
            base.OnStart();
            var navParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Intent);
            // This runs on every start of the activity, not only the first, and both the task
            // sequence and the execution instance sequence narrow the load.
            await ListData.LoadAsync(navParam.SelectedWorkTaskKey.TaskSeq, navParam.SelectedWorkTaskKey.ExecutionInstanceSeq);
        }
    }
}
