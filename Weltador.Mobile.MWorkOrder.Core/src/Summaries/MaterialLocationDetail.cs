/*
 * Pairs a location number with its name for display, filled once by the constructor. The default
 * layout stacks the two values; the LookupField layout puts them side by side on one row.
 */
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class MaterialLocationDetail : SummaryBase<MaterialLocationDetail>
    {
        private string _locaNo;

        [SummaryItem]
        public string LocaNo
        {
            get { return _locaNo; }
            // Notifies on every assignment, with no check for an unchanged value; null is stored
            // as given.
            set { _locaNo = value; OnPropertyChanged(() => LocaNo); }
        }

        private string _locaName;

        [SummaryItem]
        public string LocaName
        {
            get { return _locaName; }
            set { _locaName = value; OnPropertyChanged(() => LocaName); }
        }

        public MaterialLocationDetail(string locationNumber, string locationName)
        {
            LocaNo = locationNumber;
            LocaName = locationName;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path<string>(x => x.LocaNo));
            builder.AddRow(Path<string>(x => x.LocaName));
        }

        [SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(ISummaryLayoutBuilder builder)
        {
            // Same two fields as the default layout, joined into a single row.
            builder.AddRow(Path<string>(x => x.LocaNo), Path<string>(x => x.LocaName));
        }
    }
}
