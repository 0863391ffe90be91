/*
 * Wraps one FaultTypeRow as a summary item and declares a default and a "LookupField" layout built
 * through an ISummaryLayoutBuilder. The constructor goes through the FaultType setter rather than
 * the field, so initial assignment follows the same compare-then-notify path as later changes.
 * Each layout names columns by Path lambdas that pass through FaultType, tying the rendered values
 * to the row currently held.
 */
using WelriVio.UI.Summaries;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [WelriVio.UI.Summaries.Summary]
    public class FaultTypeSummary : WelriVio.UI.Summaries.SummaryBase<Weltador.Mobile.MWorkOrder.Core.Summaries.FaultTypeSummary>
    {
        #region SummaryRowItems
        private Weltador.Mobile.MWorkOrder.Data.FaultTypeRow _faultType;
        [WelriVio.UI.Summaries.SummaryRowItem(IsPrimary = true)]
        public Weltador.Mobile.MWorkOrder.Data.FaultTypeRow FaultType
        {
            get { return _faultType; }
            set
            {
                // With a null constructor argument the field already holds null, so this check
                // fails and no notification is raised.
                if (_faultType != value)
                {
                    _faultType = value;
                    OnPropertyChanged(() => FaultType);
                }
            }
        }
        #endregion

        #region Constructors
        public FaultTypeSummary(Weltador.Mobile.MWorkOrder.Data.FaultTypeRow faultType)
        {
            FaultType = faultType;
        }
        #endregion

        #region Methods
        #endregion

        #region SummaryLayouts
        [WelriVio.UI.Summaries.SummaryLayout]
        public static void DefaultLayout(WelriVio.UI.Summaries.ISummaryLayoutBuilder builder)
        {
            // Two rows here: ErrType beside TypeDescription, then ServerityCode on its own row.
            builder.AddRow(Path(x => x.FaultType.ErrType), Path(x => x.FaultType.TypeDescription));
            builder.AddRow(Path(x => x.FaultType.ServerityCode));
            // The line limit uses the same TypeDescription path as the first row, so it applies to
            // the description shown there.
            builder.SetMaxLines(Path(x => x.FaultType.TypeDescription), 0);
        }
        [WelriVio.UI.Summaries.SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(WelriVio.UI.Summaries.ISummaryLayoutBuilder builder)
        {
            // The lookup form shows only the code and description pair, with TypeDescription
            // listed first.
            builder.AddRow(Path(x => x.FaultType.TypeDescription), Path(x => x.FaultType.ErrType));
            builder.SetMaxLines(Path(x => x.FaultType.TypeDescription), 0);
        }
        #endregion
    }
}
