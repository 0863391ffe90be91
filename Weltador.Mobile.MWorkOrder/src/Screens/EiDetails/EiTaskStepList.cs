/*
 * Lists the steps of one work task, whose key comes from the intent, and opens a step's detail on
 * a tap. OnStart loads the list each time the screen starts and wires a long-press handler that
 * toggles a step's completion when the item allows it. A tap hands the detail screen the task key,
 * the sequence numbers of all listed steps in list order and the chosen step's sequence, so it can
 * page through them.
 */
using System.Linq;
using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Screens.WoActions;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.EiDetails
{
    /// <summary>
    /// The steps of a work task; choosing one opens its detail, which can page through the listed
    /// steps.
    /// </summary>
    [Activity]
    public class EiTaskStepList : SummaryListActivity<TaskStepsListData, TaskStepSummary>
    {
        private INavigationService _navigationService;
        /// <summary>
        /// Read in OnStart and reused by taps, so the detail screen gets the same task key the list
        /// was loaded with.
        /// </summary>
        private ExecutionInstancesNavParam _navParam;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.TaskSteps;
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(TaskStepsListData listData, IUiController uiController, INavigationService navigationService)
        {
            base.Initialize(uiController);
            _navigationService = navigationService;
            ListData = listData;
        }

        protected override async void OnStart()
        {
            base.OnStart();
            // Removing before adding keeps one handler across repeated starts; otherwise each
            // start adds another, and after two starts a long press would toggle twice and undo
            // itself.
            ListView.ItemLongClick -= ListView_ItemLongClick;
            ListView.ItemLongClick += ListView_ItemLongClick;
            _navParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Intent);
            await ListData.LoadAsync(_navParam.SelectedWorkTaskKey);
        }

        /// <summary>A long press marks the step done, or not done again (the list data's toggle, as the UWP switch).</summary>
        private async void ListView_ItemLongClick(object sender, Android.Widget.AdapterView.ItemLongClickEventArgs e)
        {
            // Positions count the list's header rows, so they are subtracted to index Items; with
            // one header, position 3 is Items[2].
            var item = Items[e.Position - ListView.HeaderViewsCount];
            if (item.CanCompleteTaskSteps)
                await ListData.ToggleStepCompletionAsync(item);
        }

        protected override void OnItemSelected(TaskStepSummary item)
        {
            // The sequences are taken in the order shown, so paging in the detail screen follows
            // the list.
            var steps = Items.Select(s => s.TaskStep.TaskStepSeq).ToList();
            _navigationService.NavigateTo<EiTaskStepDetail, TaskStepsNavParam>(
                TaskStepsNavParam.FromTaskStep(_navParam.SelectedWorkTaskKey, steps, item.TaskStep.TaskStepSeq));
        }
    }
}
