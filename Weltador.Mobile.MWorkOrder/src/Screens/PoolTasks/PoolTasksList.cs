/*
 * Shows the pool of available tasks and opens the execution instances of a selected task. OnCreate
 * runs Resolver.BuildUp, whose injected Initialize stores the services and the list data, and then
 * creates the adapter. Each OnStart reloads the list data asynchronously.
 */
using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Lists.PoolTasks;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Screens.EiDetails;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.PoolTasks
{
    [Activity(Label = "PoolTasksList")]
    public class PoolTasksList : SummaryListActivity<PoolTasksListData, PoolTaskSummary>
    {
        private IDataHandler _data;
        private INavigationService _navigationService;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.PoolWork;
            Resolver.BuildUp(this);

            // The adapter is created after BuildUp, so the injected list data is already in place;
            // it uses the screen's SummaryDef property.
            Adapter = new SummaryListAdapter<PoolTaskSummary>()
            {
                SummaryDef = SummaryDef
            };
        }

        [InjectionMethod]
        public void Initialize(IDataHandler data, IUiController uiController, INavigationService navigationService,
            PoolTasksListData listData)
        {
            base.Initialize(uiController);
            _data = data;
            _navigationService = navigationService;
            ListData = listData;
        }

        protected override void OnStart()
        {
            base.OnStart();
            LoadData();
        }

        private async void LoadData()
        {
            await ListData.LoadAsync();
        }

        protected override void OnItemSelected(PoolTaskSummary item)
        {
            // The navigation parameter identifies the task by its mobile work order sequence, work
            // order number and task sequence, and ExecutionInstanceTabs receives it.
            var taskParams = TaskNavParam.FromTask(item.MobileWorkOrder.MobileWorkOrderSeq, item.JtTask?.WoNo, item.JtTask.TaskSeq);
            _navigationService.NavigateTo<ExecutionInstanceTabs, TaskNavParam>(taskParams);
        }
    }
}
