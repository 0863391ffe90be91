/*
 * Fills a list of incoming stock summaries from the data handler's in-transit inventory, keeping
 * only rows with a positive quantity in transit, ordered by location number. A reload is started
 * by LoadAsync or by a data change that carries MobileTaskExpensesRow changes. Each reload tries
 * to restore the selection by row id. It prefers the record shown in the related form over the
 * list's current selection.
 */
using System;
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using WelriVio.Framework.Data;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Framework.UI.Lists;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Prism.Events;
using System.Windows.Input;
using Prism.Commands;
using WelriVio.Framework.UI;
using Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Core.Forms;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.InventoryDetails
{
    public class IncomingStockDetailListData : ListData<IncomingStockSummary>
    {
        public IncomingStockDetailFormData RelatedFormData { get; set; }
        public ICommand IncomingStockMoveCommand { get; private set; }

        public IncomingStockDetailListData(IDataHandler data, IUiController uiController, IEventAggregator eventAggregator) : 
            base(uiController, eventAggregator)
        {
            _data = data;
            // DefaultSort orders the summaries by LocationNo.
            Items.Sort = DefaultSort;
            IncomingStockMoveCommand = new DelegateCommand<object>(this.OnIncomingStockMoveCommand);

        }

        private void OnIncomingStockMoveCommand(object e)
        {
        }

        private readonly IDataHandler _data;

        public Task LoadAsync()
        {
            return UpdateAsync();
        }

        protected override async Task OnUpdateAsync()
        {
            // The row to restore comes from the related form's record first and falls back to the
            // list selection. If neither exists it stays null and no matching row is chosen.
            long? previousRowId = null;
            if (RelatedFormData != null && RelatedFormData.IncomingStock != null)
            {
                previousRowId = RelatedFormData.IncomingStock.RowId;
            }
            else if (SelectedItem != null)
            {
                previousRowId = SelectedItem.IncomingStock.RowId;
            }
            
            var result = await _data.GetIncomingStocksAsync(null);
            if (result != null)
            {
                IncomingStockSummary reselect = null;
                // The clear and all the re-adds happen inside one deferred refresh rather than
                // refreshing per row.
                using (Items.DeferRefresh())
                {
                    Items.Clear();
                    foreach (var invInTransit in result.InventoriesInTransit)
                    {
                        var item = new IncomingStockSummary(invInTransit);
                        // Rows with zero or negative QtyInTransit are dropped. A row whose
                        // quantity fell to 0 therefore disappears and cannot be reselected.
                        if (item.IncomingStock.QtyInTransit > 0)
                        {
                            Items.Add(item);
                            if (invInTransit.RowId == previousRowId)
                            {
                                reselect = item;
                            }
                        }
                    }
                }
                // Set after the deferred block so it refers to the rebuilt list. If the remembered
                // row is gone or was filtered out, the selection becomes null rather than the
                // first row.
                SelectedItem = reselect;
            }
            else
            {
                // A null result only empties the list; SelectedItem is not changed on this path.
                Items.Clear();
            }
        }

        /// <summary>
        /// Base handling runs first; the list is reloaded only when the change set contains
        /// MobileTaskExpensesRow changes.
        /// </summary>
        protected async override void OnDataChanged(DataChangedEventArgs args)
        {
            base.OnDataChanged(args);

            if (args.ChangeSet.HasChanges<MobileTaskExpensesRow>())
            {
                await UpdateAsync();
            }
        }

        private int DefaultSort(IncomingStockSummary a, IncomingStockSummary b)
        {
            // The default string comparer places a null LocationNo before any non-null one.
            return Comparer<string>.Default.Compare(a.IncomingStock.LocationNo, b.IncomingStock.LocationNo);
        }
    }
}
