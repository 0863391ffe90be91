/*
 * Wraps a single mobile resource group row for summary display and declares two layouts over it: a
 * fuller default view and a one-row view registered as "LookupField". The setter raises a change
 * notification only when the value differs, and the constructor goes through that setter, so
 * construction raises it once for any value that differs from the field's initial value.
 */
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class MobileResourceGroupSummary : SummaryBase<MobileResourceGroupSummary>
    {
        private MobileResourceGroupRow _mobileResourceGroup;

        [SummaryRowItem(IsPrimary = true)]
        public MobileResourceGroupRow MobileResourceGroup
        {
            get { return _mobileResourceGroup; }
            set
            {
                if (_mobileResourceGroup != value)
                {
                    _mobileResourceGroup = value;
                    OnPropertyChanged(() => MobileResourceGroup);
                }
            }
        }

        public MobileResourceGroupSummary(MobileResourceGroupRow mobileResourceGroup)
        {
            MobileResourceGroup = mobileResourceGroup;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            // The group id and its description share the first row, and the company follows on a
            // row of its own.
            builder.AddRow(Path<string>(x => x.MobileResourceGroup.ResourceGroup), Path<string>(x => x.MobileResourceGroup.ResourceGroupDescription));
            builder.AddRow(Path<string>(x => x.MobileResourceGroup.Company));
            // This is applied after both rows are added and sets a line limit on the description
            // cell only; the id and company cells are not given one here.
            builder.SetMaxLines(Path<string>(x => x.MobileResourceGroup.ResourceGroupDescription), 0);
        }

        [SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path<string>(x => x.MobileResourceGroup.ResourceGroup), Path<string>(x => x.MobileResourceGroup.ResourceGroupDescription));
        }
    }
}
