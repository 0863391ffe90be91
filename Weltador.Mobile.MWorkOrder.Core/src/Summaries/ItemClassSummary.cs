/*
 * Wraps one ItemClassRow as a summary item and declares a default and a "LookupField" layout built
 * through an ISummaryLayoutBuilder. Construction goes through the ItemClass setter, so the
 * compare-then-notify path also covers the first value. Only the lookup layout sets a line limit
 * on ItemClassDesc; the default layout sets none.
 */
using WelriVio.UI.Summaries;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [WelriVio.UI.Summaries.Summary]
    public class ItemClassSummary : WelriVio.UI.Summaries.SummaryBase<Weltador.Mobile.MWorkOrder.Core.Summaries.ItemClassSummary>
    {
        #region SummaryRowItems
        private Weltador.Mobile.MWorkOrder.Data.ItemClassRow _itemClass;
        [WelriVio.UI.Summaries.SummaryRowItem(IsPrimary = true)]
        public Weltador.Mobile.MWorkOrder.Data.ItemClassRow ItemClass
        {
            get { return _itemClass; }
            set
            {
                // The notification is skipped when the incoming row compares equal to the one
                // held, including null replaced by null.
                if (_itemClass != value)
                {
                    _itemClass = value;
                    OnPropertyChanged(() => ItemClass);
                }
            }
        }
        #endregion

        #region Constructors
        public ItemClassSummary(Weltador.Mobile.MWorkOrder.Data.ItemClassRow itemClass)
        {
            ItemClass = itemClass;
        }
        #endregion

        #region Methods
        #endregion

        #region SummaryLayouts
        [WelriVio.UI.Summaries.SummaryLayout]
        public static void DefaultLayout(WelriVio.UI.Summaries.ISummaryLayoutBuilder builder)
        {
            // The default layout puts ItemClassId and ItemClassDesc on separate rows, id first.
            builder.AddRow(Path(x => x.ItemClass.ItemClassId));
            builder.AddRow(Path(x => x.ItemClass.ItemClassDesc));
        }
        [WelriVio.UI.Summaries.SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(WelriVio.UI.Summaries.ISummaryLayoutBuilder builder)
        {
            // The lookup form joins both on one row with the description first, then limits lines
            // on that same description path.
            builder.AddRow(Path(x => x.ItemClass.ItemClassDesc), Path(x => x.ItemClass.ItemClassId));
            builder.SetMaxLines(Path(x => x.ItemClass.ItemClassDesc), 0);
        }
        #endregion
    }
}
