/*
 * Groups the lines of one outgoing transport task into a single list entry. The constructor copies
 * the lines, takes the first as the primary item and sums their quantities. The layout shows the
 * task id on one line, then the first line's to location beside the total. ShowQuickExecute starts
 * true, and nothing here sets it false.
 */
using System.Collections.Generic;
using System.Linq;
using WelriVio.UI.Summaries;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// The lines of one outgoing transport task.
    /// </summary>
    [Summary]
    public class OutgoingTransportTaskSummary : SummaryBase<OutgoingTransportTaskSummary>
    {
        /// <summary>
        /// Holds the list built by the constructor, not the caller's sequence.
        /// </summary>
        private IEnumerable<OutgoingTransportTaskLineRow> _outgoingTransportTasks;
        /// <summary>
        /// The first line of the task, or null when there are no lines; the layout reads the task
        /// id and to location from it.
        /// </summary>
        private OutgoingTransportTaskLineRow _outgoingTransportTask;
        private double _totalQuantity;
        private bool _showQuickExecute;

        public IEnumerable<OutgoingTransportTaskLineRow> OutgoingTransportTasks
        {
            get { return _outgoingTransportTasks; }
            set
            {
                if (_outgoingTransportTasks != value)
                {
                    _outgoingTransportTasks = value;
                    OnPropertyChanged(() => OutgoingTransportTasks);
                }
            }
        }

        [SummaryRowItem(IsPrimary = true)]
        public OutgoingTransportTaskLineRow OutgoingTransportTask
        {
            get { return _outgoingTransportTask; }
            set
            {
                if (_outgoingTransportTask != value)
                {
                    _outgoingTransportTask = value;
                    OnPropertyChanged(() => OutgoingTransportTask);
                }
            }
        }

        public double TotalQuantity
        {
            get { return _totalQuantity; }
            set
            {
                if (_totalQuantity != value)
                {
                    _totalQuantity = value;
                    OnPropertyChanged(() => TotalQuantity);
                }
            }
        }

        /// <summary>
        /// Whether every line of the task can still be executed in one go from the list.
        /// </summary>
        public bool ShowQuickExecute
        {
            get { return _showQuickExecute; }
            set
            {
                if (_showQuickExecute != value)
                {
                    _showQuickExecute = value;
                    OnPropertyChanged(() => ShowQuickExecute);
                }
            }
        }

        public OutgoingTransportTaskSummary(IEnumerable<OutgoingTransportTaskLineRow> outgoingTransportTasks)
        {
            // The copy lets FirstOrDefault and Sum walk a fixed list instead of enumerating the
            // caller's sequence twice. A null argument makes ToList throw.
            OutgoingTransportTasks = outgoingTransportTasks.ToList();
            OutgoingTransportTask = OutgoingTransportTasks.FirstOrDefault();
            // Lines with no quantity are skipped; quantities 4, none and 1 give 5.
            TotalQuantity = OutgoingTransportTasks.Sum(x => x.Quantity) ?? 0;
            // Always true when created.
            ShowQuickExecute = true;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.OutgoingTransportTask.TransportTaskId));
            // The to location comes from the first line only, even when the task has several
            // lines.
            builder.AddRow(Path(x => x.OutgoingTransportTask.ToLocationNo), Path(x => x.TotalQuantity));
        }
    }
}
