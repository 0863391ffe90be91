/*
 * Tab listing earlier time reports for the selected work task. Build-up hands the list data,
 * navigation service and UI controller to Initialize. The list loads when the tab starts and again
 * whenever it becomes visible, each time rereading the work task key from the tab's Arguments.
 * Picking a row opens EditTime with the work order and clocking sequences.
 */
using System;
using Android.OS;
using Android.Views;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.TimeReport
{
    public class TimeReportList : SummaryListTab<TimeReportListData, TimeReportSummary>
    {
        private INavigationService _navigationService;
        private IDataHandler _dataHandler;
        /// <summary>
        /// Set by LoadData and read by OnItemSelected, so a selection relies on a load having run
        /// first.
        /// </summary>
        public WorkTaskKey WtKey { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);

            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(TimeReportListData listData,
            INavigationService navigationService, IUiController uiController, IDataHandler data)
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

        public override bool UserVisibleHint
        {
            set
            {
                base.UserVisibleHint = value;
                // Each time the hint turns true the list reloads, on top of the load in OnStart,
                // so both can run.
                if (UserVisibleHint)
                {
                    LoadData();
                }
            }
            get { return base.UserVisibleHint; }
        }

        public async void LoadData()
        {
            var previousNavParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(this.Arguments);
            // Like AddNewTimeReport, this needs an ExecutionInstancesNavParam in Arguments.
            WtKey = previousNavParam.SelectedWorkTaskKey;
            await ListData.LoadAsync(WtKey.MobileWorkOrderSeq);
        }

        protected override void OnItemSelected(TimeReportSummary item)
        {
            var navParam = TimeReportNavParam.FromObject(WtKey.MobileWorkOrderSeq, item.TaskClocking.ClockingSeq);

            _navigationService.NavigateTo<EditTime, TimeReportNavParam>(navParam);
        }
    }
}
