/*
 * Tab fragment that lists the expenses of one work task. Injection supplies the list data and the
 * navigation service. On every start, and whenever the tab becomes visible, it reads the selected
 * work task key from the tab's arguments and reloads the list for that task. Selecting an expense
 * opens EditExpense with the task's keys and that expense's transaction id.
 */
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.UI;
using WelriVio.Framework.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    public class ExpenseList : SummaryListTab<ExpensesListData, ExpenseSummary>
    {
        private INavigationService _navigationService;
        private IDataHandler _dataHandler;
        /// <summary>
        /// LoadData assigns this key, and OnItemSelected builds its parameters from it. Selection
        /// therefore depends on at least one load having run.
        /// </summary>
        public WorkTaskKey WtKey { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(ExpensesListData listData, INavigationService navigationService, IUiController uiController, IDataHandler data)
        {
            base.Initialize(uiController);
            _navigationService = navigationService;
            _dataHandler = data;
            ListData = listData;
        }

        public override void OnStart()
        {
            base.OnStart();
            LoadData();
        }

        public async void LoadData()
        {
            var navigationParams = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Arguments);
            WtKey = navigationParams.SelectedWorkTaskKey;
            await ListData.LoadAsync(WtKey);
        }

        public override bool UserVisibleHint
        {
            get { return base.UserVisibleHint; }
            set
            {
                base.UserVisibleHint = value;
                // The value is read back after the base setter stores it. Only a change to visible
                // triggers a reload, and hiding the tab loads nothing.
                if (UserVisibleHint)
                {
                    LoadData();
                }
            }
        }

        protected override void OnItemSelected(ExpenseSummary item)
        {
            // ExecutionInstanceSeq is nullable, and a missing value is passed as its type's
            // default. The other keys are passed as they stand.
            var navParams = TaskExpensesNavParam.FromObject(WtKey.ExecutionInstanceSeq.GetValueOrDefault(), WtKey.TaskSeq, WtKey.MobileWorkOrderSeq, item.Expense.TransactionId);
            _navigationService.NavigateTo<EditExpense, TaskExpensesNavParam>(navParams);
        }
    }
}
