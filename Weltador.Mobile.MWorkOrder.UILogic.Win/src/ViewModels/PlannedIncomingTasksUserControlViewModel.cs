/*
 * Drives a screen where a list of planned incoming transport tasks feeds a list of stock lines,
 * and the stock lines feed a detail form. Arriving on the page loads the task list. Choosing a
 * task reloads the stock list for that task. Choosing a stock line loads the form by the task's
 * TransportTaskId, LineNo and WaivDevRejNo. Leaving the page empties both lists and the form.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Core.Lists.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.UI.Forms;
using WelriVio.UI.Navigation;
using Prism.Events;
using System;
using System.Collections.Generic;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels
{
    public class PlannedIncomingTasksUserControlViewModel : 
        FormWithTwoListViewModelBase<PlannedStockDetailFormData, PlannedIncomingStockListData, PlannedIncomingTaskStockSummary, PlannedIncomingTaskListData, 
        PlannedIncomingTransportTasksSummary>, IPlannedIncomingTasksViewModel, INavigationAware
    {
        public PlannedIncomingTasksUserControlViewModel(IDataHandler dataHandler, PlannedStockDetailFormData formData, PlannedIncomingStockListData listData1, PlannedIncomingTaskListData listData2, 
            IEventAggregator eventAggregator) 
            : base(formData, listData1, listData2, eventAggregator,"StockMoveInventory")
        {
            // Gives the stock list a reference to the same form data that this view model loads
            // and saves.
            ListData.RelatedFormData = this.FormData;
        }

        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            // The base calls have already cleared both selections and activated both lists;
            // because the method is async void, the caller does not wait for this load.
            await ListData2.LoadAsync();
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            // Clears on every navigation away, not only the external case, so a return shows empty
            // lists until the load in OnNavigatedTo completes.
            Clear();
        }

        protected override void ListData2_OnItemSelected(PlannedIncomingTransportTasksSummary selectedPlannedIncomingTransportTasksSummary)
        {
            base.ListData2_OnItemSelected(selectedPlannedIncomingTransportTasksSummary);
            // The chosen task is passed straight to the stock list, which reloads for it.
            ListData.Load(selectedPlannedIncomingTransportTasksSummary);
        }

        protected override void ListData_OnItemSelected(PlannedIncomingTaskStockSummary selectedPlannedIncomingTaskStock)
        {
            base.ListData_OnItemSelected(selectedPlannedIncomingTaskStock);
            // The load runs in an async void method, so this hook returns before the form data has
            // arrived.
            LoadSelectedPlannedIncomingTaskStockAsync(selectedPlannedIncomingTaskStock);
        }

        private async void LoadSelectedPlannedIncomingTaskStockAsync(PlannedIncomingTaskStockSummary selectedPlannedIncomingTaskStock)
        {
            var plannedIncomingTask = selectedPlannedIncomingTaskStock?.PlannedIncomingTask;
            // A null stock line, or one without a planned incoming task, leaves the form
            // unchanged.
            if (plannedIncomingTask != null)
                await FormData.LoadDataAsync(plannedIncomingTask.TransportTaskId, plannedIncomingTask.LineNo, plannedIncomingTask.WaivDevRejNo);
        }
        
        private void Clear()
        {
            ListData2?.Items.Clear();
            ListData?.Items.Clear();
            FormData?.Clear();
        }
    }
}
