/*
 * Wraps one AppUserInfo record as a summary item and declares two layouts for it. The default
 * layout puts the name and the employee number on separate rows, and the "LookupField" layout puts
 * both on one row. The setter raises a change notification only when a different instance is
 * assigned.
 */
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class AppUserInfoSummary : SummaryBase<AppUserInfoSummary>
    {
        private AppUserInfo _appUserInfo;
        [SummaryRowItem(IsPrimary = true)]
        public AppUserInfo MobileUserInfo { get { return _appUserInfo; } set { if (_appUserInfo != value) { _appUserInfo = value; OnPropertyChanged(() => MobileUserInfo); } } }

        public AppUserInfoSummary(AppUserInfo appUserInfo)
        {
            // This goes through the property, so construction raises OnPropertyChanged unless the
            // argument is null.
            MobileUserInfo = appUserInfo;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.MobileUserInfo.Name));
            builder.AddRow(Path(x => x.MobileUserInfo.EmpNo));
        }

        [SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(ISummaryLayoutBuilder builder)
        {
            // Both values are passed to one AddRow call, which places them on a single row, name
            // first.
            builder.AddRow(Path(x => x.MobileUserInfo.Name), Path(x => x.MobileUserInfo.EmpNo));
        }
    }
}
