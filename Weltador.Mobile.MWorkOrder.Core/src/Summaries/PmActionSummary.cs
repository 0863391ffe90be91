/*
 * Wraps a PmActionRow for list display, with one default layout row that shows its PmNo; the
 * setter notifies only when a different row is assigned.
 */
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class PmActionSummary : SummaryBase<PmActionSummary>
    {
        private PmActionRow _pmAction;

        [SummaryRowItem(IsPrimary = true)]
        public PmActionRow PmAction
        {
            get { return _pmAction; }
            set
            {
                if (_pmAction != value)
                {
                    _pmAction = value;
                    OnPropertyChanged(() => PmAction);
                }
            }
        }

        /// <summary>
        /// Internal, so only code in this assembly can create these summaries.
        /// </summary>
        internal PmActionSummary(PmActionRow pmAction)
        {
            PmAction = pmAction;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.PmAction.PmNo));
        }
    }
}
