/*
 * Pairs a purchase requisition line with its purchase part for display in a summary view. The
 * constructor assigns both rows through their setters. The default layout reads the part number
 * and original quantity from the requisition line and the description from the part row, so both
 * rows need to be set for the layout to show all three values.
 */
using System.Linq.Expressions;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// Main summary about purchase request.
    /// </summary>
    [Summary]
    public class PurchaseRequestSummary : SummaryBase<PurchaseRequestSummary>
    {
        MobilePurchReqLineRow _purchaseReqLine;
        PurchasePartRow _purchasePart;

        /// <summary>
        /// Purchase Requisition Description.
        /// </summary>
        [SummaryRowItem(IsPrimary = true)]
        public MobilePurchReqLineRow PurchaseReqLine
        {
            get { return _purchaseReqLine; }
            set
            {
                // Change notification is raised only when a different row is assigned.
                if (_purchaseReqLine != value)
                {
                    _purchaseReqLine = value;
                    OnPropertyChanged(() => PurchaseReqLine);
                }
            }
        }

        /// <summary>
        /// Purchase Part Description.
        /// </summary>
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

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="purchaseReqLine">Purchase Req Line.</param>
        /// <param name="purchasePart">Purchase Part.</param>
        public PurchaseRequestSummary(MobilePurchReqLineRow purchaseReqLine, PurchasePartRow purchasePart)
        {
            PurchaseReqLine = purchaseReqLine;
            PurchasePart = purchasePart;
        }

        /// <summary>
        /// Sets the default layout.
        /// </summary>
        /// <param name="builder">The layout builder.</param>
        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {

            // The first row places the part number and the originally requested quantity side by
            // side, both read from the requisition line.
            builder.AddRow(
                Path((PurchaseRequestSummary x) => x.PurchaseReqLine.PartNo),
                Path((PurchaseRequestSummary x) => x.PurchaseReqLine.OriginalQty)
            );
            // The description row reads from PurchasePart rather than the requisition line, so its
            // text follows whichever part row was passed to the constructor.
            builder.AddRow(
                Path((PurchaseRequestSummary x) => x.PurchasePart.Description)
            );
        }
    }
}
