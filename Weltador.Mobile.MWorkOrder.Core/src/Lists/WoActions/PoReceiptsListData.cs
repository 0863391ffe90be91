/*
 * Lists the purchase-order receipts for one work order as checkable items and offers a quick
 * receive of every checked row. Each update fetches the receipts for the stored work-order number
 * and rebuilds Items. It carries over the check marks and selection by RowId, then recomputes
 * CanReceive and CanReceiveAndIssue. Check changes on any item trigger that same recomputation.
 * QuickReceiveAsync sends the checked rows to the update handler, clears the checks and reloads. A
 * data change that touches purchase-order lines also triggers a reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.Data;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.WoActions
{
    public sealed class PoReceiptsListData : ListData<CheckablePoReceiptDetail>
    {
        private bool _canReceive;
        private bool _canReceiveAndIssue;
        private readonly IDataHandler _data;
        private readonly IPoReceiptUpdateHandler _updateHandler;
        private long? _woNo;

        /// <summary>
        /// True when at least one item is checked; only UpdateQuickReceiveState sets it.
        /// </summary>
        public bool CanReceive
        {
            get => _canReceive;
            private set
            {
                if (_canReceive != value)
                {
                    _canReceive = value;
                    OnPropertyChanged(() => CanReceive);
                }
            }
        }

        /// <summary>
        /// True when at least one checked item also allows receive-and-issue.
        /// </summary>
        public bool CanReceiveAndIssue
        {
            get => _canReceiveAndIssue;
            private set
            {
                if (_canReceiveAndIssue != value)
                {
                    _canReceiveAndIssue = value;
                    OnPropertyChanged(() => CanReceiveAndIssue);
                }
            }
        }

        public PoReceiptsListData(
            IDataHandler data,
            IUiController uiController,
            IEventAggregator eventAggregator,
            IPoReceiptUpdateHandler updateHandler
        )
            : base(uiController, eventAggregator)
        {
            _data = data;
            _updateHandler = updateHandler;
        }

        /// <summary>
        /// The work-order number is stored first because OnUpdateAsync reads it when it fetches.
        /// </summary>
        public Task LoadAsync(long? woNo)
        {
            _woNo = woNo;
            return UpdateAsync();
        }

        /// <summary>
        /// The selected RowId and the checked RowIds are captured before Clear, because every item
        /// is rebuilt as a new object and the old check state would otherwise be lost.
        /// </summary>
        protected override async Task OnUpdateAsync()
        {
            long? previousRowId = SelectedItem?.PoReceipt.RowId;

            var checkedRows = new HashSet<long>(
                Items.Where(x => x.IsChecked).Select(x => x.PoReceipt.RowId)
            );

            var receipts = await _data.GetPurchaseOrderReceiptsAsync(_woNo);
            CheckablePoReceiptDetail rowToSelect = null;

            using (Items.DeferRefresh())
            {
                Items.Clear();

                foreach (var data in receipts)
                {
                    var item = new CheckablePoReceiptDetail(
                        data.PoReceipt,
                        data.PurchasePart,
                        data.InventoryPart
                    );

                    // A check mark is restored only if the rebuilt row can still be received, so
                    // rows that stopped being receivable come back unchecked.
                    if (item.CanReceive && checkedRows.Contains(item.PoReceipt.RowId))
                    {
                        item.IsChecked = true;
                    }

                    // Each new item is subscribed so that checking or unchecking it recomputes the
                    // quick-receive flags.
                    item.IsCheckedChanged += Item_IsCheckedChanged;
                    Items.Add(item);

                    if (data.PoReceipt.RowId == previousRowId)
                    {
                        rowToSelect = item;
                    }
                }
            }

            // Unlike the other lists, there is no fallback to the first item; if the previous row
            // is gone, the selection becomes null.
            SelectedItem = rowToSelect;
            UpdateQuickReceiveState();
        }

        private void Item_IsCheckedChanged(object sender, EventArgs e)
        {
            UpdateQuickReceiveState();
        }

        /// <summary>
        /// Scans every item. For example, with two checked items where one allows issue, CanReceive
        /// and CanReceiveAndIssue both become true, and with none checked both become false.
        /// </summary>
        private void UpdateQuickReceiveState()
        {
            bool hasCheckedItems = false;
            bool hasChoice = false;

            foreach (var item in Items)
            {
                if (item.IsChecked)
                {
                    hasCheckedItems = true;
                    if (item.CanReceiveAndIssue)
                    {
                        hasChoice = true;
                    }
                }
            }

            CanReceive = hasCheckedItems;
            CanReceiveAndIssue = hasChoice;
        }

        /// <summary>
        /// The checked rows are copied into an array before the handler runs, then the checks are
        /// cleared and the list is reloaded. Because of this, the reload carries over no check
        /// marks.
        /// </summary>
        public async Task QuickReceiveAsync(bool issue)
        {
            var rows = Items
                .Where(x => x.IsChecked)
                .Select(x => x.PoReceipt)
                .ToArray();

            await _updateHandler.QuickReceive(rows, issue);
            ResetCheckedItems();
            await UpdateAsync();
        }

        public void ResetCheckedItems()
        {
            foreach (var item in Items)
            {
                item.IsChecked = false;
            }
        }

        /// <summary>
        /// Async void, because the override returns void; the reload runs only for change sets that
        /// contain purchase-order line changes.
        /// </summary>
        protected override async void OnDataChanged(DataChangedEventArgs args)
        {
            base.OnDataChanged(args);

            if (args.ChangeSet.HasChanges<PurchaseOrderLineRow>())
            {
                await UpdateAsync();
            }
        }

        /// <summary>
        /// Items are ordered by the receipt's OrderNo.
        /// </summary>
        protected override int OnSortItem(CheckablePoReceiptDetail x, CheckablePoReceiptDetail y)
        {
            return x.PoReceipt.OrderNo.CompareTo(y.PoReceipt.OrderNo);
        }
    }
}
