/*
 * Pairs a work order return row with the inventory part it refers to for display in a summary
 * view. The constructor assigns both through their setters. The default layout builds three
 * two-column rows that mix fields from the return row with the part description from the part row.
 */
using System.Linq.Expressions;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// Main summary about returned part.
    /// </summary>
    [Summary]
    public class ReturnSummary : SummaryBase<ReturnSummary>
    {
        MobileWorkOrderReturnsRow _return;
        InventoryPartRow _part;

        /// <summary>
        /// Return Material.
        /// </summary>
        [SummaryRowItem(IsPrimary = true)]
        public MobileWorkOrderReturnsRow Return
        {
            get { return _return; }
            set
            {
                // Change notification is raised only when a different row is assigned, so setting
                // the same row again is silent.
                if (_return != value)
                {
                    _return = value;
                    OnPropertyChanged(() => Return);
                }
            }
        }

        /// <summary>
        /// Part Details.
        /// </summary>
        [SummaryRowItem]
        public InventoryPartRow Part
        {
            get { return _part; }
            set
            {
                if (_part != value)
                {
                    _part = value;
                    OnPropertyChanged(() => Part);
                }
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="returnRow">The row containing returned material details.</param>
        /// <param name="part">The row containing part.</param>
        public ReturnSummary(MobileWorkOrderReturnsRow returnRow, InventoryPartRow part)
        {
            Return = returnRow;
            Part = part;
        }

        /// <summary>
        /// Sets the default layout.
        /// </summary>
        /// <param name="builder">The layout builder.</param>
        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            // The quantity still to return sits beside the part number, with the quantity already
            // returned on the row below.
            builder.AddRow(
                Path((ReturnSummary x) => x.Return.PartNo),
                Path((ReturnSummary x) => x.Return.QtyToReturn)
            );
            // Only the description comes from the Part row; every other field in this layout is
            // read from the return row.
            builder.AddRow(
                Path((ReturnSummary x) => x.Part.PartDesc),
                Path((ReturnSummary x) => x.Return.QtyReturned)
            );
            builder.AddRow(
                Path((ReturnSummary x) => x.Return.SerialNo),
                Path((ReturnSummary x) => x.Return.LotBatchNo)
            );
        }
    }
}
