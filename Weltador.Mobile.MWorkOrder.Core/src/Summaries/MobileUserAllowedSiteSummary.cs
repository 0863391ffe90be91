/*
 * Wraps one MobileUserAllowedSiteRow as a summary whose primary row item sits behind a
 * change-notifying property, and defines two display layouts from path expressions over that row.
 */
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;
namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class MobileUserAllowedSiteSummary : SummaryBase<MobileUserAllowedSiteSummary>
    {
        private MobileUserAllowedSiteRow _mobileUserAllowedSite;
        [SummaryRowItem(IsPrimary = true)]
        public MobileUserAllowedSiteRow MobileUserAllowedSite
        {
            get { return this._mobileUserAllowedSite; }
            set
            {
                // Only a different row reference triggers the notification, so setting the current
                // row again does nothing.
                if (this._mobileUserAllowedSite != value)
                {
                    this._mobileUserAllowedSite = value;
                    this.OnPropertyChanged(() => this.MobileUserAllowedSite);
                }
            }
        }
        public MobileUserAllowedSiteSummary(MobileUserAllowedSiteRow mobileUserAllowedSite)
        {
            // Goes through the setter, so a non-null row notifies here, while a null argument
            // leaves the field null and raises nothing.
            this.MobileUserAllowedSite = mobileUserAllowedSite;
        }
        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.MobileUserAllowedSite.Company));
            builder.AddRow(Path(x => x.MobileUserAllowedSite.Description));
        }
        [SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(ISummaryLayoutBuilder builder)
        {
            // LookupField puts Description before Company on one row, the reverse of the default
            // layout's order.
            builder.AddRow(Path(x => x.MobileUserAllowedSite.Description), Path(x => x.MobileUserAllowedSite.Company));
        }
    }
}
