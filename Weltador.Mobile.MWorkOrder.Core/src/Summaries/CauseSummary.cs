/*
 * Wraps one CauseRow as a summary item and declares two static layouts that arrange its columns
 * into display rows through an ISummaryLayoutBuilder. The constructor assigns through the Cause
 * setter, so the first assignment and later ones share the same change check and notification.
 * Every Path lambda navigates from the summary through Cause to a single column, so both layouts
 * read whichever row Cause currently holds.
 */
using WelriVio.UI.Summaries;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [WelriVio.UI.Summaries.Summary]
    public class CauseSummary : WelriVio.UI.Summaries.SummaryBase<Weltador.Mobile.MWorkOrder.Core.Summaries.CauseSummary>
    {
        #region SummaryRowItems
        private Weltador.Mobile.MWorkOrder.Data.CauseRow _cause;
        [WelriVio.UI.Summaries.SummaryRowItem(IsPrimary = true)]
        public Weltador.Mobile.MWorkOrder.Data.CauseRow Cause
        {
            get { return _cause; }
            set
            {
                // Notification is raised only when the != comparison sees a different row;
                // assigning the row already held does nothing.
                if (_cause != value)
                {
                    _cause = value;
                    OnPropertyChanged(() => Cause);
                }
            }
        }
        #endregion

        #region Constructors
        public CauseSummary(Weltador.Mobile.MWorkOrder.Data.CauseRow cause)
        {
            Cause = cause;
        }
        #endregion

        #region Methods
        #endregion

        #region SummaryLayouts
        [WelriVio.UI.Summaries.SummaryLayout]
        public static void DefaultLayout(WelriVio.UI.Summaries.ISummaryLayoutBuilder builder)
        {
            // The default layout builds three rows: ErrCause paired with CauseDescription, then
            // FailingComponent alone, then FunctionId alone.
            builder.AddRow(Path(x => x.Cause.ErrCause), Path(x => x.Cause.CauseDescription));
            builder.AddRow(Path(x => x.Cause.FailingComponent));
            builder.AddRow(Path(x => x.Cause.FunctionId));
            builder.SetMaxLines(Path(x => x.Cause.CauseDescription), 0);
        }
        [WelriVio.UI.Summaries.SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(WelriVio.UI.Summaries.ISummaryLayoutBuilder builder)
        {
            // The LookupField variant keeps only the pair and reverses it, putting
            // CauseDescription before ErrCause.
            builder.AddRow(Path(x => x.Cause.CauseDescription), Path(x => x.Cause.ErrCause));
            builder.SetMaxLines(Path(x => x.Cause.CauseDescription), 0);
        }
        #endregion
    }
}
