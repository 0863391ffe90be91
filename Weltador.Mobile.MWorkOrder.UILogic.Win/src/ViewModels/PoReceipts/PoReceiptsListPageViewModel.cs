/*
 * Drives a list page of purchase-order receipt lines where the user ticks rows and then receives
 * them, optionally also issuing them. OnLoadItems wraps each record in a CheckablePoReceiptDetail
 * and hooks its IsCheckedChanged event, so every tick recomputes HasChanges and CanIssue. Those
 * two flags and IsSaving gate the three commands. Saving passes the ticked receipts to the update
 * handler's QuickReceive, then empties and reloads the list.
 */
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Database;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.UI.Xaml.Controls;
using WelriVio.Framework.Profiles;
using System.Windows;
using Weltador.Mobile.MWorkOrder.Data.NavParams;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.PoReceipts
{
    public class PoReceiptsListPageViewModel : ListPageViewModel<CheckablePoReceiptDetail>, INavigationAware
    {
        private bool _canIssue;
        /// <summary>
        /// Only ReceiveAndIssueCommand reads this flag in its predicate, so only that command is
        /// re-evaluated here.
        /// </summary>
        public bool CanIssue
        {
            get { return _canIssue; }
            set
            {
                if (_canIssue != value)
                {
                    _canIssue = value;
                    OnPropertyChanged(() => CanIssue);
                    ((Command)ReceiveAndIssueCommand).RaiseCanExecuteChanged();
                }
            }
        }

        private bool _hasChanges;
        /// <summary>
        /// True while at least one row is ticked; only UpdateQuickReceiveState sets it.
        /// </summary>
        public bool HasChanges
        {
            get { return _hasChanges; }
            private set
            {
                if (_hasChanges != value)
                {
                    _hasChanges = value;
                    OnPropertyChanged(() => HasChanges);
                    OnHasChangesChanged();
                }
            }
        }

        private bool _isSaving;
        /// <summary>
        /// True for the length of one SaveChangesAsync run, which disables all three commands.
        /// </summary>
        public bool IsSaving
        {
            get { return _isSaving; }
            private set
            {
                if (_isSaving != value)
                {
                    _isSaving = value;
                    OnPropertyChanged(() => IsSaving);
                    OnIsSavingChanged();
                }
            }
        }

        public ICommand ReceiveCommand { get; private set; }

        public ICommand ReceiveAndIssueCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        private readonly IDataHandler _dataHandler;
        private readonly IAppNavigationService _navigationService;
        private readonly IPoReceiptUpdateHandler _updateHandler;
        private readonly ILogger _logger;

        public PoReceiptsListPageViewModel(IEventAggregator eventAggregator,
            IDataHandler dataHandler,
            IAppNavigationService navigationService,
            WelriVio.UI.Summaries.ISummaryDefController summaryDefController,
            IPoReceiptUpdateHandler updateHandler,
            ILocalProfile localProfile,
            ILogger logger) : base(navigationService, summaryDefController, localProfile, "", "Large", "Views/POReceiptsList")
        {
            _dataHandler = dataHandler;
            _navigationService = navigationService;
            _updateHandler = updateHandler;
            _logger = logger;

            // These predicates are re-checked only when OnIsSavingChanged, OnHasChangesChanged or
            // the CanIssue setter raise CanExecuteChanged.
            ReceiveCommand = Command.FromAsyncMethod(ReceiveAsync, () => !IsSaving && HasChanges);
            ReceiveAndIssueCommand = Command.FromAsyncMethod(ReceiveAndIssueAsync, () => !IsSaving && HasChanges && CanIssue);
            CancelCommand = Command.FromMethod(CancelChanges, () => !IsSaving && HasChanges);
        }

        protected override async Task<IEnumerable<CheckablePoReceiptDetail>> OnLoadItems()
        {
            var items = await _dataHandler.GetPurchaseOrderReceiptsAsync(null);
            var list =  new List<CheckablePoReceiptDetail>();
            foreach (var item in items)
            {
                var receiptDetail = new CheckablePoReceiptDetail(item.PoReceipt, item.PurchasePart, item.InventoryPart);
                // Every loaded row gets this handler, which is how ticking a row updates the
                // command state.
                receiptDetail.IsCheckedChanged += CheckablePoReceiptDetail_IsCheckedChanged;
                list.Add(receiptDetail);
            }

            return list;
        }

        protected override int OnSortItem(CheckablePoReceiptDetail a, CheckablePoReceiptDetail b)
        {
            // Sorts by order number with the default string comparer, so "PO10" comes before "PO9"
            // and rows with equal order numbers sit together.
            return Comparer<string>.Default.Compare(a.PoReceipt.OrderNo, b.PoReceipt.OrderNo);
        }

        private void CheckablePoReceiptDetail_IsCheckedChanged(object sender, EventArgs e)
        {
            UpdateQuickReceiveState();
        }

        /// <summary>
        /// Walks all rows. HasChanges becomes true if any row is ticked, and CanIssue only if some
        /// ticked row also has CanReceiveAndIssue. With two ticked rows of which one can be issued,
        /// both are true; with none ticked, both are false.
        /// </summary>
        private void UpdateQuickReceiveState()
        {
            var hasChanges = false;
            var canIssue = false;
            foreach (var item in Items)
            {
                if (item.IsChecked)
                {
                    hasChanges = true;
                    if (item.CanReceiveAndIssue)
                    {
                        canIssue = true;
                    }
                }
            }
            CanIssue = canIssue;
            HasChanges = hasChanges;
        }

        public async Task<bool> ReceiveAsync()
        {
            return await SaveChangesAsync(false);
        }

        public async Task<bool> ReceiveAndIssueAsync()
        {
            return await SaveChangesAsync(true);
        }

        private async Task<bool> SaveChangesAsync(bool issue)
        {
            // The command predicates already block this case; a direct call while saving or with
            // nothing ticked throws instead of starting a second save.
            if (!HasChanges || IsSaving)
            {
                throw new InvalidOperationException();
            }

            IsSaving = true;

            var result = true;

            try
            {
                // Copied into an array before the list is cleared below.
                var lines = Items.Where(x => x.IsChecked).Select(x => x.PoReceipt).ToArray();

                await _updateHandler.QuickReceive(lines, issue);

                Items.Clear();
                // With Items empty, this resets HasChanges and CanIssue to false before the
                // reload.
                UpdateQuickReceiveState();

                await UpdateItemsAsync();
            }
            catch (Exception ex)
            {
                result = false;
                _logger.HandleException(ExceptionType.UI, ex);
            }

            // Reached on both paths because every exception is caught above, so the commands are
            // re-evaluated after a failure too.
            IsSaving = false;

            return result;
        }

        private void OnIsSavingChanged()
        {
            ((Command)ReceiveCommand).RaiseCanExecuteChanged();
            ((Command)ReceiveAndIssueCommand).RaiseCanExecuteChanged();
            ((Command)CancelCommand).RaiseCanExecuteChanged();
        }

        private void OnHasChangesChanged()
        {
            ((Command)ReceiveCommand).RaiseCanExecuteChanged();
            ((Command)ReceiveAndIssueCommand).RaiseCanExecuteChanged();
            ((Command)CancelCommand).RaiseCanExecuteChanged();
        }

        private void CancelChanges()
        {
            // Does not call UpdateQuickReceiveState itself; the flags follow from the
            // IsCheckedChanged handlers attached in OnLoadItems.
            foreach (var item in Items)
            {
                item.IsChecked = false;
            }
        }

        protected override void OnItemSelected(CheckablePoReceiptDetail item)
        {
            // While any row is ticked, tapping a row does nothing.
            if (!HasChanges)
            {
                var line = item.PoReceipt;
                // The detail page reads OrderNo from this parameter for its title.
                _navigationService.NavigateToPoReceipt(PoReceiptNavParam.Create(line.OrderNo, line.LineNo, line.ReleaseNo));
            }
        }
    }
}
