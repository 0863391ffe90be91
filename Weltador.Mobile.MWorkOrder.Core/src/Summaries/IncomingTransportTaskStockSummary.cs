/*
 * Wraps one in-transit inventory row as an item in a summary list, with that row as the primary
 * item. The layout shows part number beside quantity in transit, then part description, then
 * location, then serial number beside lot/batch number.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    using Weltador.Mobile.MWorkOrder.Data;
    using WelriVio.UI.Summaries;

    /// <summary>
    /// One stock line in transit from the selected source.
    /// </summary>
    [Summary]
    public class IncomingTransportTaskStockSummary : SummaryBase<IncomingTransportTaskStockSummary>
    {
        private InventoryInTransitRow _incomingStock;

        [SummaryRowItem(IsPrimary = true)]
        public InventoryInTransitRow IncomingStock
        {
            get { return _incomingStock; }
            set
            {
                // An equal value is ignored, so PropertyChanged fires only on a real change.
                if (this._incomingStock != value)
                {
                    _incomingStock = value;
                    OnPropertyChanged(() => IncomingStock);
                }
            }
        }

        public IncomingTransportTaskStockSummary(InventoryInTransitRow incomingStock)
        {
            this.IncomingStock = incomingStock;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            // Every path starts at IncomingStock. Where AddRow is given two paths, both fields
            // share one line.
            builder.AddRow(Path(x => x.IncomingStock.PartNo), Path(x => x.IncomingStock.QtyInTransit));
            builder.AddRow(Path(x => x.IncomingStock.PartDescription));
            builder.AddRow(Path(x => x.IncomingStock.LocationNo));
            builder.AddRow(Path(x => x.IncomingStock.SerialNo), Path(x => x.IncomingStock.LotBatchNo));
        }
    }
}
