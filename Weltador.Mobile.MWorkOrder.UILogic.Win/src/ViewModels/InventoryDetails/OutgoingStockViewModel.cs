using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Core.Lists.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using DataChangedEvent = WelriVio.AppData.DataChangedEvent;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Forms;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using Prism.Events;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.InventoryDetails
{
    public class OutgoingStockViewModel : FormWithTwoListViewModelBase<OutgoingStockDetailFormData, OutgoingStockListData,
        OutgoingTransportTaskStockSummary,
        OutgoingTaskListData, OutgoingTransportTaskSummary>, IOutgoingStockViewModel, INavigationAware
    {
        private readonly IStockMoveHandler _stockmoveHandler;

        private FormDataAction _executeOutgoingStockButton;

        public bool CanQuickExecuteOutGoingStock { get; private set; }
        public ICommand QuickExecuteOutGoingStockCommand { get; private set; }
        public ICommand ExecuteStockCommand { get; private set; }

        public OutgoingStockViewModel(OutgoingStockDetailFormData formData, OutgoingStockListData listData1,
            OutgoingTaskListData listData2,
            IEventAggregator eventAggregator, IUiController uiController, IStockMoveHandler stockmoveHandler)
            : base(formData, listData1, listData2, eventAggregator, "StockMoveInventory")
        {
            _stockmoveHandler = stockmoveHandler;
            // Gives the stock list a reference to the same form data this view model edits, so
            // both work against one form instance.
            ListData.RelatedFormData = formData;
            CanQuickExecuteOutGoingStock = true;
            QuickExecuteOutGoingStockCommand = Command.FromMethod<object>(OnQuickExecuteOutGoingStockCommand);
            ExecuteStockCommand = Command.FromMethod<object>(OnExecuteStockCommand);

            // The execute action runs the form's current-stock command; its visibility is read
            // from IsExecuteEnabled here and read again after every stock selection, since the
            // loaded task can change it.
            _executeOutgoingStockButton = new FormDataAction(Resources.Execute, Symbol.Forward,
                FormData.ExecuteCurrentStockCommand);
            _executeOutgoingStockButton.IsVisible = formData.IsExecuteEnabled;
            Actions.Add(_executeOutgoingStockButton);
        }

        private async void OnExecuteStockCommand(object obj)
        {
            await FormData.ExecuteStockCommand();
        }

        /// <summary>
        /// Expects RoutedEventArgs from a ToggleSwitch whose DataContext is an
        /// OutgoingTransportTaskSummary; it returns early on null, on any other data context, or
        /// when the switch is off.
        /// </summary>
        private async void OnQuickExecuteOutGoingStockCommand(object e)
        {
            if (e == null)
            {
                return;
            }

            var args = e as RoutedEventArgs;
            var toggleSwitch = args.OriginalSource as ToggleSwitch;
            if (!(toggleSwitch.DataContext is OutgoingTransportTaskSummary item)) return;
            if (!toggleSwitch.IsOn) return;

            await _stockmoveHandler.QuickExecuteTaskStockAsync(item.OutgoingTransportTasks);
            // Once the handler finishes, the switch is turned back off, the item's quick-execute
            // flag is cleared and the task is removed from the list, so the same task cannot be
            // quick-executed again from this view.
            toggleSwitch.IsOn = false;
            item.ShowQuickExecute = false;
            ListData2.Items.Remove(item);
        }

        /// <summary>
        /// Lets synchronous callers such as OnNavigatedTo start loading; the caller returns before
        /// the load completes and does not see its exceptions.
        /// </summary>
        private async void LoadOutgoingTasks()
        {
            await LoadOutgoingTasksAsync();
        }

        private async Task LoadOutgoingTasksAsync()
        {
            await ListData2.LoadAsync();
        }

        private void LoadSelectedOutgoingTaskStock(OutgoingTransportTaskStockSummary selectedOutgoingTaskStock)
        {
            // A null selection passes a null task on to the form.
            FormData.LoadOutgoingTransportTask(selectedOutgoingTaskStock?.OutgoingTransportTask);
        }

        protected override void ListData2_OnItemSelected(OutgoingTransportTaskSummary selectedOutgoingTask)
        {
            base.ListData2_OnItemSelected(selectedOutgoingTask);
            // Choosing a task reloads the stock list with that task's stock entries.
            ListData.Load(selectedOutgoingTask);
        }

        protected override void ListData_OnItemSelected(OutgoingTransportTaskStockSummary selectedOutgoingTaskStock)
        {
            base.ListData_OnItemSelected(selectedOutgoingTaskStock);
            LoadSelectedOutgoingTaskStock(selectedOutgoingTaskStock);
            _executeOutgoingStockButton.IsVisible = FormData.IsExecuteEnabled;
        }

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            var param = NavigationParameter<InventoryNavParam>.FromNavigationParameter(e.Parameter);
            // This subscription is paired with the Unsubscribe in OnNavigatedFrom, which keeps
            // handlers from piling up across repeated visits.
            EventAggregator.GetEvent<DataChangedEvent>().Subscribe(OnDataChanged, ThreadOption.UIThread);
            LoadOutgoingTasks();
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            EventAggregator.GetEvent<DataChangedEvent>().Unsubscribe(OnDataChanged);
            if (e.Uri?.ToString() != "app://external")
            {
                FormData.Clear();
                ListData.Items.Clear();
                ListData2.Items.Clear();
            }
        }

        private async void OnDataChanged(DataChangedEventArgs args)
        {
            // Skip sync try to load after the data base loaded
            if (args.Cause != "Sync")
                if (args.ChangeSet.HasChanges<MobileMaterialLocationRow>())
                {
                    await LoadOutgoingTasksAsync();
                }
        }

        /// <summary>
        /// Saving and cancelling act only on the form data; the lists are left unchanged.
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
