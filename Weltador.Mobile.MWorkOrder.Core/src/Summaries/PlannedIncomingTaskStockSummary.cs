/*
 * Shows one line of a planned incoming transport task as an item in a summary list, with the line
 * row as the primary item. The layout shows part number beside quantity, then description, then
 * from location beside to location, then serial number beside lot/batch number.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    using Weltador.Mobile.MWorkOrder.Data;
    using WelriVio.UI.Summaries;

    /// <summary>
    /// One line of a planned incoming transport task.
    /// </summary>
    [Summary]
    public class PlannedIncomingTaskStockSummary : SummaryBase<PlannedIncomingTaskStockSummary>
    {
        private PlannedIncomingTransportTaskLineRow _plannedIncomingTask;

        [SummaryRowItem(IsPrimary = true)]
        public PlannedIncomingTransportTaskLineRow PlannedIncomingTask
        {
            get { return _plannedIncomingTask; }
            set
            {
                // An equal value is ignored, so PropertyChanged fires only on a real change.
                if (this._plannedIncomingTask != value)
                {
                    _plannedIncomingTask = value;
                    OnPropertyChanged(() => PlannedIncomingTask);
                }
            }
        }

        public PlannedIncomingTaskStockSummary(PlannedIncomingTransportTaskLineRow plannedIncomingTask)
        {
            this.PlannedIncomingTask = plannedIncomingTask;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            // Every path starts at PlannedIncomingTask. Where two paths are given, both fields
            // share one line.
            builder.AddRow(Path(x => x.PlannedIncomingTask.PartNo), Path(x => x.PlannedIncomingTask.Quantity));
            builder.AddRow(Path(x => x.PlannedIncomingTask.Description));
            builder.AddRow(Path(x => x.PlannedIncomingTask.FromLocationNo), Path(x => x.PlannedIncomingTask.ToLocationNo));
            builder.AddRow(Path(x => x.PlannedIncomingTask.SerialNo), Path(x => x.PlannedIncomingTask.LotBatchNo));
        }
    }
}
