/*
 * Wraps a purchase part row for list and lookup display. The default layout stacks the description
 * over the part number. The two LookupField layouts are told apart by Variant: Wide puts both on
 * one row, and Regular puts them on separate rows.
 */
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class PurchasePartSummary : SummaryBase<PurchasePartSummary>
    {
        private PurchasePartRow _purchasePart;

        [SummaryRowItem(IsPrimary = true)]
        public PurchasePartRow PurchasePart
        {
            get { return _purchasePart; }
            set
            {
                // Assigning the row already held raises no notification.
                if (_purchasePart != value)
                {
                    _purchasePart = value;
                    OnPropertyChanged(() => PurchasePart);
                }
            }
        }

        public PurchasePartSummary(PurchasePartRow salesPart)
        {
            PurchasePart = salesPart;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.PurchasePart.Description));
            builder.AddRow(Path(x => x.PurchasePart.PartNo));

            builder.SetMaxLines(Path(x => x.PurchasePart.Description), 0); 
        }

        /// <summary>
        /// Shares the LookupField name with the Regular layout below, and only Variant tells the
        /// two apart.
        /// </summary>
        [SummaryLayout(Name = "LookupField", Variant = "Wide")]
        public static void  LookupFieldLayout_Wide(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.PurchasePart.Description), Path(x => x.PurchasePart.PartNo));
        }

        [SummaryLayout(Name = "LookupField", Variant = "Regular")]
        public static void LookupFieldLayout_Regular(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.PurchasePart.Description));
            builder.AddRow(Path(x => x.PurchasePart.PartNo));
        }
    }
}
