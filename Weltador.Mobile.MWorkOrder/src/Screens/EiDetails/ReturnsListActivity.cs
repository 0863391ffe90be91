/*
 * Shows the returns reported on a work task as a read-only summary list. OnCreate sets the title
 * and calls Resolver.BuildUp, which injects the list data and UI controller through Initialize.
 * OnStart reads the execution-instance parameter from the intent and loads the returns for its
 * task.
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
    /// The returns reported on a work task, for a task where no new return may be added.
    /// </summary>
    [Activity]
    public class ReturnsListActivity : SummaryListActivity<TaskReturnListData, ReturnSummary>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.Returns;
            // Runs Initialize, so ListData is in place before OnStart loads it.
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(TaskReturnListData listData, IUiController uiController)
        {
            base.Initialize(uiController);
            ListData = listData;
        }

        protected override async void OnStart()
        {
            base.OnStart();
            var navParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Intent);
            // Only the task sequence is passed; the execution instance in the same key is not
            // used, so the returns cover the whole task.
            await ListData.LoadAsync(navParam.SelectedWorkTaskKey.TaskSeq);
        }
    }
}
