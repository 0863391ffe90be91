/*
 * Drives a page that lists purchase-order receipt lines for the current execution instance and
 * lets the user receive them, either alone or together with an issue. The list reloads on
 * navigation, on a change of execution instance, and whenever a PoReceiptsUpdatedEvent arrives.
 * Picking a line passes it to the detail view model through a navigation state dictionary. Both
 * commands set a mode flag and then run the base save, which calls back into OnSaveChangesAsync,
 * so the flag must be set before the save starts. The commands' enabled state follows IsSaving,
 * HasChanges and the list's CanReceiveAndIssue, and the change hooks below refresh it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Core.Lists.WoActions;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI;
using Prism.Events;
using Windows.UI.Xaml.Navigation;



namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.WoActions
{
    public class PoReceiptsViewModel : ExecutionInstanceViewModel
    {
        /// <summary>
        /// Set by each command just before saving and read in OnSaveChangesAsync; true asks
        /// QuickReceiveAsync to issue as well as receive.
        /// </summary>
        private bool _issueOnSave;
        /// <summary>
        /// Kept from the last OnNavigatedTo so that selection changes can hand the same arguments
        /// to the detail view model; it is null until the first navigation.
        /// </summary>
        private NavigationEventArgs _navigationEventArgs;

        public PoReceiptsListData ListData { get; }

        public IPoReceiptViewModel PoReceiptViewModel { get; }

        public ICommand ReceiveCommand { get; }
        public ICommand ReceiveAndIssueCommand { get; }

        public PoReceiptsViewModel(IWorkTaskContext workTaskContext, IEventAggregator eventAggregator, PoReceiptsListData listData,
                IPoReceiptViewModel poReceiptViewModel)
                : base(workTaskContext, eventAggregator)
        {
            PoReceiptViewModel = poReceiptViewModel;
            ReceiveCommand = Command.FromAsyncMethod(ReceiveAsync, () => !IsSaving && HasChanges);
            // The can-execute lambda reads ListData only when it is evaluated, by which time the
            // constructor has assigned it below.
            ReceiveAndIssueCommand = Command.FromAsyncMethod(ReceiveAndIssueAsync, () => !IsSaving && HasChanges && ListData.CanReceiveAndIssue);
            ListData = listData;
            ListData.SelectedItemChanged += ListData_SelectedItemChanged;
            ListData.PropertyChanged += ListData_PropertyChanged;
        }

        private void ListData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // HasChanges mirrors whether the list allows either action; for example, CanReceive
            // true and CanReceiveAndIssue false gives HasChanges true, which enables Receive but
            // not Receive and Issue. ReceiveAndIssueCommand is re-queried explicitly because
            // CanReceiveAndIssue can change while HasChanges stays the same.
            if (e.PropertyName == nameof(ListData.CanReceive) || e.PropertyName == nameof(ListData.CanReceiveAndIssue))
            {
                HasChanges = ListData.CanReceive || ListData.CanReceiveAndIssue;
                ((Command)ReceiveAndIssueCommand).RaiseCanExecuteChanged();
            }
        }

        protected override async void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
        {
            base.OnExecutionInstanceChanged(e);

            // Other change types leave the list as it is; only a change of execution instance
            // reloads it.
            if (e.ChangeType == ExecutionInstanceChangeType.ExecutionInstance)
            {
                await ListData.LoadAsync(ExecutionInstanceSeq);
            }
        }

        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);

            _navigationEventArgs = e;
            // The load comes before the parameter is matched, because the line to select must be
            // among the loaded items.
            await ListData.LoadAsync(ExecutionInstanceSeq);

            var navParam = NavigationParameter<PoReceiptNavParam>.FromNavigationParameter(e.Parameter);
            if (navParam != null)
            {
                // A line is selected only if its order, line and release numbers all match the
                // parameter; with no match, SelectedItem is set to null.
                var selectedItem = ListData.Items.FirstOrDefault(x =>
                    x.PoReceipt.LineNo == navParam.LineNo &&
                    x.PoReceipt.OrderNo == navParam.OrderNo &&
                    x.PoReceipt.ReleaseNo == navParam.ReleaseNo);

                ListData.SelectedItem = selectedItem;
            }

            // Keeps the list current when receipts are changed elsewhere.
            EventAggregator.GetEvent<PoReceiptsUpdatedEvent>().Subscribe(OnPoReceiptsUpdatedEvent);
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);

            PoReceiptViewModel.OnNavigatedFrom(e, state);

            if (e.Uri?.ToString() != @"app://external")
            {
                EventAggregator.GetEvent<PoReceiptsUpdatedEvent>().Unsubscribe(OnPoReceiptsUpdatedEvent);
            }
        }

        private async void OnPoReceiptsUpdatedEvent(PoReceiptsUpdatedEventArgs args)
        {
            await ListData.LoadAsync(ExecutionInstanceSeq);
        }


        private void ListData_SelectedItemChanged(object sender, EventArgs e)
        {
            // With no selection, the state stays empty, so the detail view model gets navigation
            // arguments that name no line.
            var state = new Dictionary<string, object>();
            if (ListData.SelectedItem != null)
            {
                // The picked line goes to the detail view in its state, because the page's
                // navigation arguments name no line.
                state[nameof(PoReceiptNavParam)] = PoReceiptNavParam.Create(ListData.SelectedItem.PoReceipt.OrderNo, ListData.SelectedItem.PoReceipt.LineNo, ListData.SelectedItem.PoReceipt.ReleaseNo);
            }
            PoReceiptViewModel.OnNavigatedTo(_navigationEventArgs, state);
        }

        public async Task<bool> ReceiveAsync()
        {
            _issueOnSave = false;
            return await SaveChangesAsync();

        }

        public async Task<bool> ReceiveAndIssueAsync()
        {
            _issueOnSave = true;
            return await SaveChangesAsync();
        }

        protected override async Task OnSaveChangesAsync()
        {
            // Passes the mode chosen by the command that started the save.
            await ListData.QuickReceiveAsync(_issueOnSave);
        }

        protected override void OnIsSavingChanged()
        {
            // Both commands are disabled while saving, so each change of IsSaving must re-query
            // them.
            base.OnIsSavingChanged();
            ((Command)ReceiveCommand).RaiseCanExecuteChanged();
            ((Command)ReceiveAndIssueCommand).RaiseCanExecuteChanged();
        }

        protected override void OnHasChangesChanged()
        {
            base.OnHasChangesChanged();
            ((Command)ReceiveCommand).RaiseCanExecuteChanged();
            ((Command)ReceiveAndIssueCommand).RaiseCanExecuteChanged();
        }

        protected override void OnCancelChanges()
        {
            base.OnCancelChanges();
            // After the base cancel, this resets the list's checked items.
            ListData.ResetCheckedItems();
        }
    }
}
