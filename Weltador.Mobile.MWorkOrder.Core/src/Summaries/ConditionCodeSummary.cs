/*
 * Wraps a ConditionCodeRow as a summary item with two layouts. The default layout shows the code
 * and then its description on separate rows. The "LookupField" layout reverses that order on one
 * row.
 */
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class ConditionCodeSummary : SummaryBase<ConditionCodeSummary>
    {
        private ConditionCodeRow _conditionCode;
        [SummaryRowItem(IsPrimary = true)]
        public ConditionCodeRow ConditionCode { get { return _conditionCode; } set { if (_conditionCode != value) { _conditionCode = value; OnPropertyChanged(() => ConditionCode); } } }

        public ConditionCodeSummary(ConditionCodeRow conditionCode)
        {
            ConditionCode = conditionCode;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.ConditionCode.ConditionCode));
            builder.AddRow(Path(x => x.ConditionCode.Description));

            // The max-line setting of 0 applies only to the description path; the code row keeps
            // the builder's default.
            builder.SetMaxLines(Path(x => x.ConditionCode.Description), 0);
        }

        [SummaryLayout(Name="LookupField")]
        public static void LookupFieldLayout(ISummaryLayoutBuilder builder)
        {
            // The description comes before the code here, the reverse of the default layout.
            builder.AddRow(Path(x => x.ConditionCode.Description), Path(x => x.ConditionCode.ConditionCode));
        }
    }
}
