/*
 * Summarises a set of planned incoming transport task lines as one entry. The first line supplies
 * the identifying fields, and the quantities of all lines are added into one total. The
 * constructor derives both values once from the sequence it receives, so later assigning a new
 * PlannedIncomingTasks does not recompute PlannedIncomingTask or TotalQuantity. Only
 * PlannedIncomingTask is marked as the primary row item, and a null sequence makes the LINQ calls
 * in the constructor throw ArgumentNullException.
 */
using System.Collections.Generic;
using System.Linq;
using WelriVio.UI;
using WelriVio.UI.Summaries;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class PlannedIncomingTransportTasksSummary : SummaryBase<PlannedIncomingTransportTasksSummary>
    {
        private IEnumerable<PlannedIncomingTransportTaskLineRow> _plannedIncomingTasks;
        private PlannedIncomingTransportTaskLineRow _plannedIncomingTask;
        private long _totalQuantity;

        public IEnumerable<PlannedIncomingTransportTaskLineRow> PlannedIncomingTasks
        {
            get { return _plannedIncomingTasks; }
            set
            {
                if (_plannedIncomingTasks != value)
                {
                    _plannedIncomingTasks = value;
                    OnPropertyChanged(() => PlannedIncomingTasks);
                }
            }
        }

        [SummaryRowItem(IsPrimary = true)]
        public PlannedIncomingTransportTaskLineRow PlannedIncomingTask
        {
            get { return _plannedIncomingTask; }
            set
            {
                if (_plannedIncomingTask != value)
                {
                    _plannedIncomingTask = value;
                    OnPropertyChanged(() => PlannedIncomingTask);
                }
            }
        }

        public long TotalQuantity
        {
            get { return _totalQuantity; }
            set
            {
                if(_totalQuantity != value)
                {
                    _totalQuantity = value;
                    OnPropertyChanged(() => TotalQuantity);
                }
            }
        }

        public PlannedIncomingTransportTasksSummary(IEnumerable<PlannedIncomingTransportTaskLineRow> plannedIncomingTasks)
        {
            PlannedIncomingTasks = plannedIncomingTasks;

            // An empty sequence leaves this null. The sequence is enumerated here and again on the
            // next line, so it has to yield the same items both times for the first line and the
            // total to agree.
            PlannedIncomingTask = PlannedIncomingTasks.FirstOrDefault();
            // LINQ's Sum over nullable values skips nulls: lines with quantities 3, null and 5
            // give a total of 8.
            TotalQuantity = plannedIncomingTasks.Select(x => x.Quantity).Sum() ?? 0;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
			builder.AddRow(Path<long>(x => x.PlannedIncomingTask.TransportTaskId));
			// The location comes from the first line only, while the quantity beside it is the
			// total over every line.
			builder.AddRow(Path<string>(x => x.PlannedIncomingTask.FromLocationNo), Path<long>(x => x.TotalQuantity));
        }
    }
}
