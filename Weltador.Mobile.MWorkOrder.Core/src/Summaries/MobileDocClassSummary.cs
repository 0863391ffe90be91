/*
 * Wraps one MobileDocClassRow as a summary whose change-notifying MobDocClass property is the
 * primary row item. It offers two layouts built from path expressions over that row: the default
 * shows DocName and DocClass on separate rows, and LookupField puts both on one row.
 */
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;
namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class MobileDocClassSummary : SummaryBase<MobileDocClassSummary>
    {
        private MobileDocClassRow _mobDocClass;
        [SummaryRowItem(IsPrimary = true)]
        public MobileDocClassRow MobDocClass
        {
            get { return this._mobDocClass; }
            set
            {
                // Comparing references before assigning means that setting the same row again
                // raises no change notification.
                if (this._mobDocClass != value)
                {
                    this._mobDocClass = value;
                    this.OnPropertyChanged(() => this.MobDocClass);
                }
            }
        }
        public MobileDocClassSummary(MobileDocClassRow mobDocClass)
        {
            this.MobDocClass = mobDocClass;
        }
        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.MobDocClass.DocName));
            builder.AddRow(Path(x => x.MobDocClass.DocClass));
        }
        [SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.MobDocClass.DocName), Path(x => x.MobDocClass.DocClass));
        }
    }
}
