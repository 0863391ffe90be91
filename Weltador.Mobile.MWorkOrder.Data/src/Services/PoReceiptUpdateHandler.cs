/*
 * Records a purchase order line receipt: it adds the received quantity to the line, numbers and
 * fills any serial rows, stores them with the line's updated fields, performs the receive action
 * and asks for a sync. The caller's line row and serial rows are changed in place. The database
 * work runs on background tasks, each with a new data context.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Weltador.Mobile.MWorkOrder.Data.Interfaces;
    using WelriVio.Framework;

    public class PoReceiptUpdateHandler : IPoReceiptUpdateHandler
    {
        private readonly IAppsDataContextProvider _db;
        private readonly ISyncController _syncController;

        public PoReceiptUpdateHandler(IAppsDataContextProvider db, ISyncController syncController)
        {
            _db = db;
            _syncController = syncController;
        }

        public async Task Receive(PurchaseOrderLineRow poReceipt, double quantityToReceive, ReceiveSerialRow[] serials, bool issue)
        {
            // Received quantity accumulates, with no prior value counted as zero: 2 already
            // received plus 3 now gives 5. issue sets AddrFlag to Yes, otherwise No.
            poReceipt.QtyReceived = quantityToReceive+poReceipt.QtyReceived.GetValueOrDefault(0);
            poReceipt.AddrFlag = issue ? GenYesNo.Yes : GenYesNo.No;

            // capture receipt# so we dont have to look it up on every line
            if (serials == null)
                serials = new ReceiveSerialRow[0];

            if (serials.Length > 0)
            {
                // Receipt numbers continue after the highest ReceiptNo stored for the same order,
                // line and release, starting at 1 when none exists: with a last number of 4, three
                // serials get 5, 6 and 7.
                double nextReceiptNo = 1;
                await Task.Run(() =>
                {
                    var lastSerial = this._db.CreateDataContext().ReceiveSerials
                        .Where(x => x.OrderNo == poReceipt.OrderNo && x.LineNo == poReceipt.LineNo && x.ReleaseNo == poReceipt.ReleaseNo)
                        .OrderByDescending(x => x.ReceiptNo)
                        .FirstOrDefault();

                    if (lastSerial != null)
                        nextReceiptNo = lastSerial.ReceiptNo + 1;
                });

                foreach (var sn in serials)
                {
                    sn.ReceiptNo = nextReceiptNo;
                    sn.OrderNo = poReceipt.OrderNo;
                    sn.LineNo = poReceipt.LineNo;
                    sn.ReleaseNo = poReceipt.ReleaseNo;
                    sn.PartNo = poReceipt.PartNo;
                    // Lot batch and condition code come from the line only when the serial has
                    // none; the other fields are always taken from the line.
                    if (sn.LotBatchNo == null)
                        sn.LotBatchNo = poReceipt.LotBatchNo;
                    sn.LocationNo = poReceipt.LocationNo;
                    sn.EngChgLevel = poReceipt.EngChgLevel;
                    if (sn.ConditionCode == null)
                        sn.ConditionCode = poReceipt.ConditionCode;

                    nextReceiptNo += 1;
                }
            }

            await Task.Run(() =>
            {
                var ctx = this._db.CreateDataContext();

                foreach (var sn in serials)
                {
                    ctx.ReceiveSerials.InsertOnSubmit(sn);
                }

                // First throws if no stored line matches the row ID, and nothing is submitted in
                // that case.
                var row = ctx.PurchaseOrderLines.First(x => x.RowId == poReceipt.RowId);
                ctx.PurchaseOrderLines.Attach(row);
                row.LocationNo = poReceipt.LocationNo;
                row.LotBatchNo = poReceipt.LotBatchNo;
                row.ConditionCode = poReceipt.ConditionCode;
                row.QtyReceived = poReceipt.QtyReceived;

                // save changes to receive serial records
                ctx.SubmitChanges(false);

                // With serials, each is received with quantity 1 whatever quantityToReceive is;
                // without serials the whole quantity is received once with no serial.
                if (serials.Length > 0)
                {
                    // call a fnd method to execute the action.
                    foreach (var sn in serials)
                    {
                        ctx.PerformReceivePurchaseOrderLine(poReceipt, 1, sn);
                    }
                }
                else
                {
                    ctx.PerformReceivePurchaseOrderLine(poReceipt, quantityToReceive, null);
                }

                // submit
                ctx.SubmitChanges(true);

                // Sync is requested only after the second submit; if a submit or a receive call
                // throws, no sync is requested.
                this._syncController.RequestSync();
            });
        }
    }
}
