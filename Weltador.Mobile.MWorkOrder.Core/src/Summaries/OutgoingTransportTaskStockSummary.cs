/*
 * Shows one line of an outgoing transport task as an item in a summary list, with the line row as
 * the primary item. The layout shows part number beside quantity, then description, then from
 * location beside to location, then serial number beside lot/batch number.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    using Weltador.Mobile.MWorkOrder.Data;
    using WelriVio.UI.Summaries;

    /// <summary>
    /// One line of an outgoing transport task.
    /// </summary>
    [Summary]
    public class OutgoingTransportTaskStockSummary : SummaryBase<OutgoingTransportTaskStockSummary>
    {
        private OutgoingTransportTaskLineRow _outgoingTransportTask;

        [SummaryRowItem(IsPrimary = true)]
        public OutgoingTransportTaskLineRow OutgoingTransportTask
        {
            get { return _outgoingTransportTask; }
            set
            {
                // An equal value is ignored, so PropertyChanged fires only on a real change.
                if (this._outgoingTransportTask != value)
                {
                    _outgoingTransportTask = value;
                    OnPropertyChanged(() => OutgoingTransportTask);
                }
            }
        }

        public OutgoingTransportTaskStockSummary(OutgoingTransportTaskLineRow outgoingTransportTask)
        {
            this.OutgoingTransportTask = outgoingTransportTask;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            // Every path starts at OutgoingTransportTask. Where two paths are given, both fields
            // share one line.
            builder.AddRow(Path(x => x.OutgoingTransportTask.PartNo), Path(x => x.OutgoingTransportTask.Quantity));
            builder.AddRow(Path(x => x.OutgoingTransportTask.Description));
            builder.AddRow(Path(x => x.OutgoingTransportTask.FromLocationNo), Path(x => x.OutgoingTransportTask.ToLocationNo));
            builder.AddRow(Path(x => x.OutgoingTransportTask.SerialNo), Path(x => x.OutgoingTransportTask.LotBatchNo));
        }
    }
}
