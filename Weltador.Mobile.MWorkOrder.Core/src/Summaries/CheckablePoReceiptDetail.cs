/*
 * Extends the purchase order receipt summary with a checked flag that a list can toggle, and shows
 * the same rows as its base. Changing IsChecked raises the property notification first and then
 * IsCheckedChanged, while setting the same value again raises neither.
 */
using System;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    public class CheckablePoReceiptDetail : PurchaseOrderReceiptSummary
    {
        public event EventHandler IsCheckedChanged;

	    private bool _isChecked;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged(() => IsChecked);
                    if (IsCheckedChanged != null)
                    {
                        IsCheckedChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public CheckablePoReceiptDetail(PurchaseOrderLineRow purchaseOrderReceipt, PurchasePartRow purchasePart, InventoryPartRow inventoryPart) 
            : base(purchaseOrderReceipt, purchasePart, inventoryPart)
        {
            
        }

        /// <summary>
        /// Redeclared with new so that this type carries its own layout attributes. The body only
        /// reuses the base rows, so both types look alike under the default, small and large names.
        /// </summary>
        [SummaryLayout]
        [SummaryLayout(Name = SmallLayoutName)]
        public new static void DefaultLayout(ISummaryLayoutBuilder builder)
        {            
            PurchaseOrderReceiptSummary.DefaultLayout(builder);
        }

        [SummaryLayout(Name = LargeLayoutName)]
        public new static void LargeLayout(ISummaryLayoutBuilder builder)
        {
            PurchaseOrderReceiptSummary.LargeLayout(builder);
        }
    }
}
