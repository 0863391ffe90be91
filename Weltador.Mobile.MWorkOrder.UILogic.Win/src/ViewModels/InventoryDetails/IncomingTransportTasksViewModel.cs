using Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Lists.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using DataChangedEvent = WelriVio.AppData.DataChangedEvent;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.InventoryDetails
{
    public class IncomingTransportTasksViewModel
        : FormWithTwoListViewModelBase<IncomingStockDetailFormData, IncomingTransportTaskStocksListData, IncomingTransportTaskStockSummary, IncomingTransportTasksListData, IncomingTransportTaskSummary>,
        IIncomingTransportTasksViewModel,
        INavigationAware
    {
        /// <summary>
        /// Used only by the receive command to update the stock of a selected task.
        /// </summary>
        private readonly IStockMoveHandler _stockmoveHandler;
        /// <summary>
        /// Set to true in the constructor and not changed anywhere in this class.
        /// </summary>
        public bool CanQuickReceiveTask { get; private set; }
        public ICommand ReceiveIncomingTaskCommand { get; private set; }

        public IncomingTransportTasksViewModel(IDataHandler dataHandler, IDetailController detailController, IncomingStockDetailFormData formData,
            IncomingTransportTaskStocksListData listData1, IncomingTransportTasksListData listData2, IAppsDataContextProvider dbContext, IUiController uiController,
            IUpdateHandler updateHandler, IEventAggregator eventAggregator, IAppPermissions permissions, IUser userInfo, IStockMoveHandler stockmoveHandler,
            Core.Services.IToastService toast) : base(formData, listData1, listData2, eventAggregator, "StockMoveInventory")
        {
            _stockmoveHandler = stockmoveHandler;
            // Gives the stock list the same form data instance that is passed to the base
            // constructor.
            ListData.RelatedFormData = formData;
            CanQuickReceiveTask = true;
            ReceiveIncomingTaskCommand = Command.FromMethod<Object>(OnReceiveIncomingTaskCommand);
        }

        /// <summary>
        /// The argument is expected to be routed event args from a ToggleSwitch whose DataContext
        /// is the task summary; a null argument returns at once.
        /// </summary>
        private async void OnReceiveIncomingTaskCommand(object e)
        {
            if (e == null)
            {
                return;
            }

            ToggleSwitch toggleSwitch = (e as RoutedEventArgs).OriginalSource as ToggleSwitch;

            IncomingTransportTaskSummary selectedItem = toggleSwitch.DataContext as IncomingTransportTaskSummary;

            // A call with the switch off does nothing, so turning it off by hand, or the resets to
            // off below, receives nothing.
            if (toggleSwitch.IsOn == true && selectedItem != null)
            {
                bool isUpdated;
                try
                {
                    isUpdated = await _stockmoveHandler.UpdateIncomingTaskStockAsync(selectedItem.IncomingTransportTasks);
                }
                catch (Exception)
                {
                    // A failed update resets the toggle and keeps the row.
                    toggleSwitch.IsOn = false;
                    return;
                }
                // The toggle is reset after the await completes; the row is removed only when the
                // update reports success.
                toggleSwitch.IsOn = false;
                if (isUpdated)
                {
                    ListData2.Items.Remove(selectedItem);
                }
            }
        }

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);

            var navParam = NavigationParameter<InventoryNavParam>.FromNavigationParameter(e.Parameter);

            // Handlers run on the UI thread, so the reload can change bound list items; the
            // subscription is removed again in OnNavigatedFrom.
            EventAggregator.GetEvent<DataChangedEvent>().Subscribe(OnDataChanged, ThreadOption.UIThread);

            LoadIncommingTasks();
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);

            EventAggregator.GetEvent<DataChangedEvent>().Unsubscribe(OnDataChanged);

            // A null Uri gives null, which differs from the string, so the lists and form are
            // cleared in that case too.
            if (e.Uri?.ToString() != "app://external")
            {
                ListData2.Items.Clear();
                ListData.Items.Clear();
                this.FormData.Clear();
            }
        }

        private void OnDataChanged(DataChangedEventArgs args)
        {
            //Refresh lists when an Incoming Transport Stock is updated.
            if (args.Cause != "Sync" && args.ChangeSet.HasChanges<InventoryInTransitRow>())
            {
                LoadIncommingTasks();
            }
        }

        /// <summary>
        /// Runs fire-and-forget from event handlers. Only the task list is reloaded; the stock list
        /// and form keep their current contents.
        /// </summary>
        private async void LoadIncommingTasks()
        {
            await ListData2.LoadAsync();
        }

        private void LoadSelectedIncomingTransportStock(IncomingTransportTaskStockSummary selectedIncomingTaskStock)
        {
            // A null selection passes null on through the null-conditional access instead of
            // failing here.
            this.FormData.LoadInventoryInTransit(selectedIncomingTaskStock?.IncomingStock);
        }

        protected override void ListData2_OnItemSelected(IncomingTransportTaskSummary incomingTransportTaskSummary)
        {
            base.ListData2_OnItemSelected(incomingTransportTaskSummary);
            // A task selection refills the stock list for that task, which is the source of later
            // stock selections.
            this.ListData.Load(incomingTransportTaskSummary);
        }

        protected override void ListData_OnItemSelected(IncomingTransportTaskStockSummary incomingTaskStock)
        {
            base.ListData_OnItemSelected(incomingTaskStock);
            // The base handler runs first, then the form is filled from the chosen stock row.
            LoadSelectedIncomingTransportStock(incomingTaskStock);
        }

        /// <summary>
        /// The form's task is returned directly; the cancel override below awaits its call instead.
        /// </summary>
        protected override Task OnSaveChangesAsync()
        {
            return FormData.SaveChangesAsync();
        }
        protected override async Task OnCancelChangesAsync()
        {
            await FormData.CancelChangesAsync();
        }
    }
}
