/*
 * Wraps a purchase order line together with its purchase part and inventory part, and works out
 * whether the line can be received as it stands. The constructor assigns the three rows and then
 * calls UpdateReceiveability. That method sets CanReceive from the part flags and line fields and
 * notifies the two derived properties. Changing a row later recomputes nothing, so callers must
 * call UpdateReceiveability again.
 */
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class PurchaseOrderReceiptSummary : SummaryBase<PurchaseOrderReceiptSummary>
    {
        public const string SmallLayoutName = "";
        public const string LargeLayoutName = "Large";

        private PurchaseOrderLineRow _poReceipt;
        private PurchasePartRow _purchasePart;
        private InventoryPartRow _inventoryPart;
        private bool _canReceive;

        [SummaryRowItem(IsPrimary = true)]
        public PurchaseOrderLineRow PoReceipt
        {
            get { return _poReceipt; }
            set
            {
                if (_poReceipt != value)
                {
                    _poReceipt = value;
                    OnPropertyChanged(() => PoReceipt);
                }
            }
        }

        [SummaryRowItem]
        public PurchasePartRow PurchasePart
        {
            get { return _purchasePart; }
            set
            {
                if (_purchasePart != value)
                {
                    _purchasePart = value;
                    OnPropertyChanged(() => PurchasePart);
                }
            }
        }

        [SummaryRowItem]
        public InventoryPartRow InventoryPart
        {
            get { return _inventoryPart; }
            set
            {
                if (_inventoryPart != value)
                {
                    _inventoryPart = value;
                    OnPropertyChanged(() => InventoryPart);
                }
            }
        }

        public bool CanReceive 
        { 
            get { return _canReceive; }
            set
            {
                if (_canReceive != value)
                {
                    _canReceive = value;
                    OnPropertyChanged(() => CanReceive);
                }
            }
        }

        public bool CanReceiveAndIssue
        {
            // Computed on each read, so bindings refresh only through the notifications sent from
            // UpdateReceiveability; PoReceipt must not be null here.
            get { return this.CanReceive && this.PoReceipt.CanIssue(); }
        }

        public bool CanReceiveOrReceiveAndIssue
        {
            // CanReceiveAndIssue already requires CanReceive, so this is true exactly when
            // CanReceive is true.
            get { return this.CanReceive || this.CanReceiveAndIssue; }
        }

        public PurchaseOrderReceiptSummary(PurchaseOrderLineRow purchaseOrderReceipt, PurchasePartRow purchasePart, InventoryPartRow inventoryPart)
        {
            PoReceipt = purchaseOrderReceipt;
            PurchasePart = purchasePart;
            InventoryPart = inventoryPart;

            UpdateReceiveability();
        }

        public void UpdateReceiveability()
        {
            // A line counts as an inventory part only when it has a part number and
            // InventoryPartDb is exactly "TRUE"; any other line can be received with no further
            // checks. PoReceipt must be set before this runs.
            bool isInventoryPart = PoReceipt.PartNo != null && PoReceipt.InventoryPartDb == "TRUE";
            bool isLotQtyManaged = isInventoryPart && PurchasePart != null && PurchasePart.LotTracking == "LOT TRACKING";

            bool isConditionCodeManaged = isInventoryPart && PurchasePart != null && PurchasePart.ConditionCodeUsage == "ALLOW_COND_CODE";

            // Serial tracking comes either from the purchase part's text flag or from a
            // RecIssSerialTracking value of 1, and a null value counts as not tracked.
            bool isSerialTracked = isInventoryPart && (
                (PurchasePart != null && PurchasePart.SerialTracking == "SERIAL TRACKING") ||
                (InventoryPart != null && InventoryPart.RecIssSerialTracking.HasValue && InventoryPart.RecIssSerialTracking.Value == 1)
                );

            // && binds tighter than ||, so a lot-tracked line needs a lot number that is neither
            // null nor "*". Example: an inventory part with LocationNo "A1", lot tracking and
            // LotBatchNo "*" gives false. The same line with LotBatchNo "L7", and with no
            // condition code or serial tracking required, gives true.
            CanReceive = !isInventoryPart || (
                PoReceipt.LocationNo != null &&
                (!isLotQtyManaged || PoReceipt.LotBatchNo != "*" && PoReceipt.LotBatchNo != null) &&
                (!isConditionCodeManaged || PoReceipt.ConditionCode != null) &&
                !isSerialTracked
                );

            // Sent every time, because these properties read CanReceive and PoReceipt, and the
            // CanReceive setter notifies only on a real change.
            OnPropertyChanged(() => CanReceiveAndIssue);
            OnPropertyChanged(() => CanReceiveOrReceiveAndIssue);
        }

        [SummaryLayout]
        [SummaryLayout(Name = SmallLayoutName)]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.PoReceipt.OrderNo), Path(x => x.PoReceipt.DemandOrderNo));
            builder.AddRow(Path(x => x.PoReceipt.PartNo), Path(x => x.PoReceipt.LineNo));
            builder.AddRow(Path(x => x.PoReceipt.Description));
            builder.SetMaxLines(Path(x => x.PoReceipt.Description), 0); 
        }

        [SummaryLayout(Name = LargeLayoutName)]
        public static void LargeLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.PoReceipt.OrderNo), Path(x => x.PoReceipt.DemandOrderNo), Path(x => x.PoReceipt.LineNo));
            builder.AddRow(Path(x => x.PoReceipt.PartNo), Path(x => x.PoReceipt.VendorName));
            builder.AddRow(Path(x => x.PoReceipt.Description));
            builder.SetMaxLines(Path(x => x.PoReceipt.Description), 0); 
        }
    }
}
