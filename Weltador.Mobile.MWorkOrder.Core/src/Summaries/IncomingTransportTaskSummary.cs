/*
 * Groups the in-transit rows of one incoming transport into a single list entry. The constructor
 * copies the rows, takes the first one as the primary item and sums their quantities in transit.
 * The layout shows that first row's Source beside the total. ShowQuickReceive starts true, and
 * nothing here sets it false.
 */
using System.Collections.Generic;
using System.Linq;
using WelriVio.UI.Summaries;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// The stock in transit from one source, shown as one incoming transport.
    /// </summary>
    [Summary]
    public class IncomingTransportTaskSummary : SummaryBase<IncomingTransportTaskSummary>
    {
        /// <summary>
        /// Holds the list built by the constructor, not the caller's sequence.
        /// </summary>
        private IEnumerable<InventoryInTransitRow> _incomingTransportTasks;
        /// <summary>
        /// The first row of the group, or null when the group is empty; the layout reads Source
        /// from it.
        /// </summary>
        private InventoryInTransitRow _incomingTransportTask;
        private double _totalQuantity;
        private bool _showQuickReceive;

        public IEnumerable<InventoryInTransitRow> IncomingTransportTasks
        {
            get { return _incomingTransportTasks; }
            set
            {
                if (_incomingTransportTasks != value)
                {
                    _incomingTransportTasks = value;
                    OnPropertyChanged(() => IncomingTransportTasks);
                }
            }
        }

        [SummaryRowItem(IsPrimary = true)]
        public InventoryInTransitRow IncomingTransportTask
        {
            get { return _incomingTransportTask; }
            set
            {
                if (_incomingTransportTask != value)
                {
                    _incomingTransportTask = value;
                    OnPropertyChanged(() => IncomingTransportTask);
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
        /// Whether the whole transport can still be received in one go from the list.
        /// </summary>
        public bool ShowQuickReceive
        {
            get { return _showQuickReceive; }
            set
            {
                if (_showQuickReceive != value)
                {
                    _showQuickReceive = value;
                    OnPropertyChanged(() => ShowQuickReceive);
                }
            }
        }

        public IncomingTransportTaskSummary(IEnumerable<InventoryInTransitRow> incomingTransportTasks)
        {
            // The copy lets FirstOrDefault and Sum walk a fixed list instead of enumerating the
            // caller's sequence twice. A null argument makes ToList throw.
            IncomingTransportTasks = incomingTransportTasks.ToList();
            // An empty group leaves this null.
            IncomingTransportTask = IncomingTransportTasks.FirstOrDefault();
            // Rows with no quantity are skipped; quantities 2, none and 3 give 5.
            TotalQuantity = IncomingTransportTasks.Sum(x => x.QtyInTransit) ?? 0;
            // Always true when created.
            ShowQuickReceive = true;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            // The source comes from the first row only, with the summed quantity beside it.
            builder.AddRow(Path(x => x.IncomingTransportTask.Source), Path(x => x.TotalQuantity));
        }
    }
}
