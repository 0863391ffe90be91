/*
 * Lists the purchase request lines of one task and keeps the selection across reloads. LoadAsync
 * stores the task sequence and asks the base list to update. OnUpdateAsync remembers the selected
 * line's RowId, rebuilds Items from the data handler and reselects the matching line. A data
 * change that touches purchase request line rows triggers the same update, and items compare by
 * wanted receipt date, then by line number.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.Data;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions
{
    public class PurchaseRequestsListData : ListData<PurchaseRequestSummary>
    {
        private readonly IDataHandler _data;

        private long? _taskSeq;

        public PurchaseRequestFormData RelatedFormData { get; set; }

        public PurchaseRequestsListData(IDataHandler data, IUiController uiController, IEventAggregator eventAggregator)
            : base(uiController, eventAggregator)
        {
            _data = data;
        }

        public Task LoadAsync(long? taskSeq)
        {
            _taskSeq = taskSeq;
            return UpdateAsync();
        }

        protected override async Task OnUpdateAsync()
        {
            // The line open in the related form wins over the list's own selection, so a reload
            // keeps the form and the list on the same row.
            long? previousRowId = null;
            if (RelatedFormData != null && RelatedFormData.PurchReqLine != null)
            {
                previousRowId = RelatedFormData.PurchReqLine.RowId;
            }
            else if (SelectedItem != null)
            {
                previousRowId = SelectedItem.PurchaseReqLine.RowId;
            }

            if (_taskSeq.HasValue)
            {
                var purchReqLines = await _data.GetMobilePurchaseRequestsAsync(_taskSeq.Value);

                PurchaseRequestSummary selected = null;
                using (Items.DeferRefresh())
                {
                    Items.Clear();
                    foreach (var purchReqLine in purchReqLines)
                    {
                        var summary = new PurchaseRequestSummary(purchReqLine.PurchaseRequestLine,
                            purchReqLine.PurchasePart);

                        Items.Add(summary);

                        // If several lines match, the last one is selected; if none match, the
                        // selection becomes null.
                        if (purchReqLine.PurchaseRequestLine.RowId == previousRowId) selected = summary;
                    }
                }
                SelectedItem = selected;
            }
            else
            {
                Items.Clear();
            }
        }

        protected override async void OnDataChanged(DataChangedEventArgs args)
        {
            base.OnDataChanged(args);

            if (args.ChangeSet.HasChanges<MobilePurchReqLineRow>())
            {
                await UpdateAsync();
            }
        }

        protected override int OnSortItem(PurchaseRequestSummary x, PurchaseRequestSummary y)
        {
            int dec = Comparer<DateTime?>.Default.Compare(x.PurchaseReqLine.WantedReceiptDate,
                y.PurchaseReqLine.WantedReceiptDate);

            if (dec != 0) return dec;
            return x.PurchaseReqLine.LineNo.CompareTo(y.PurchaseReqLine.LineNo);
        }
    }
}
