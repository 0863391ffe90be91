/*
 * A list tab with the returns of the work task named in the fragment arguments, keyed by the
 * task's TaskSeq. OnCreate builds the tab up through the container, which calls the injection
 * method with the list data and the UI controller. The list is loaded from OnStart.
 */
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    /// <summary>
    /// The returns reported on the selected work task, reloaded each time the tab starts.
    /// </summary>
    public class ReturnList : SummaryListTab<TaskReturnListData, ReturnSummary>
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(TaskReturnListData listData, IUiController uiController)
        {
            base.Initialize(uiController);
            ListData = listData;
        }

        /// <summary>
        /// Runs as async void, so the lifecycle carries on before the load completes.
        /// </summary>
        public override async void OnStart()
        {
            base.OnStart();
            var navParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Arguments);
            await ListData.LoadAsync(navParam.SelectedWorkTaskKey.TaskSeq);
        }
    }
}
