/*
 * Wraps one in-transit inventory row as a summary that the summary framework renders from
 * attribute metadata and the static layout method. The constructor stores the row through its
 * property setter, and the layout reads its fields through that property. BulkReceive is a
 * separate notifying flag that the layout does not show.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    using Weltador.Mobile.MWorkOrder.Data;
    using WelriVio.UI.Summaries;

    [Summary]
    public class IncomingStockSummary : SummaryBase<IncomingStockSummary>
    {
        private InventoryInTransitRow _incomingStock;
        /// <summary>
        /// Primary row item. The setter raises a change notification only when != reports a
        /// different row.
        /// </summary>
        [SummaryRowItem(IsPrimary = true)]

        public InventoryInTransitRow IncomingStock
        {
            get { return _incomingStock; }
            set
            {
                if (this._incomingStock != value)
                {
                    _incomingStock = value;
                    OnPropertyChanged(() => IncomingStock);
                }
            }
        }

        /// <summary>
        /// The constructor does not set it, so it stays false until a caller assigns it.
        /// </summary>
        private bool _bulkReceive;

        public bool BulkReceive
        {
            get { return _bulkReceive; }
            set
            {
                if (_bulkReceive != value)
                {
                    _bulkReceive = value;
                    OnPropertyChanged(() => BulkReceive);
                }
            }
        }

        public IncomingStockSummary(InventoryInTransitRow incomingStock)
        {
            this.IncomingStock = incomingStock;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.IncomingStock.PartNo), Path(x => x.IncomingStock.QtyReceived));
            builder.AddRow(Path(x => x.IncomingStock.PartDescription));
            builder.AddRow(Path(x => x.IncomingStock.LocationNo));
            builder.AddRow(Path(x => x.IncomingStock.SerialNo), Path(x => x.IncomingStock.LotBatchNo));
            builder.AddRow(Path(x => x.IncomingStock.ConditionCode));
        }

    }

}
