/*
 * Lists the tasks linked to a task and opens the one the user picks. OnCreate sets the title and
 * calls Resolver.BuildUp, which injects the list data, UI controller and navigation service
 * through Initialize. OnStart loads the links for the task named in the intent's task parameter.
 * Choosing an item navigates to ExecutionInstanceTabs for the linked task.
 */
using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.EiDetails
{
    /// <summary>
    /// Tasks linked to a task; choosing one opens it.
    /// </summary>
    [Activity]
    public class LinkedTaskList : SummaryListActivity<LinkedTaskListData, LinkedTaskSummary>
    {
        /// <summary>
        /// Set only by Initialize and read when an item is chosen, so it must be injected before
        /// the list can be used.
        /// </summary>
        private INavigationService _navigationService;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.LinkedTasks;
            // Runs Initialize, which sets ListData before OnStart loads it.
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(LinkedTaskListData listData, IUiController uiController, INavigationService navigationService)
        {
            base.Initialize(uiController);
            _navigationService = navigationService;
            ListData = listData;
        }

        protected override async void OnStart()
        {
            base.OnStart();
            var navParam = NavigationHelper.GetNavigationParameter<TaskNavParam>(Intent);
            // Only the task sequence from the parameter is used to load the links.
            await ListData.LoadDataAsync(navParam.TaskSeq);
        }

        protected override void OnItemSelected(LinkedTaskSummary item)
        {
            // Builds a new task parameter from the linked item's mobile work order, work order
            // number and task sequence, so the opened tabs show the linked task rather than the
            // current one.
            _navigationService.NavigateTo<ExecutionInstanceTabs, TaskNavParam>(
                TaskNavParam.FromTask(item.MobileWorkOrder.MobileWorkOrderSeq, item.JtTask.WoNo, item.JtTask.TaskSeq));
        }
    }
}
