/*
 * Holds an organisation's number, name and site for display, all set once through the constructor.
 * It defines two layouts: one with number and name on separate rows, and a LookupField layout with
 * both on one row. OrgSite is a summary item, but neither layout shows it.
 */
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
	[Summary]
	public class MaintenanceSummary: SummaryBase<MaintenanceSummary>
	{
		private string _orgNo;

		[SummaryItem]
		public string OrgNo
		{
			get { return _orgNo; }
			set
			{
				// Unlike the row-backed summaries, these setters notify on every assignment, even
				// when the value is unchanged.
				_orgNo = value;
				OnPropertyChanged(()=> OrgNo);
			}
		}

		private string _orgName;

		[SummaryItem]
		public string OrgName
		{
			get { return _orgName; }
			set
			{
				_orgName = value;
				OnPropertyChanged(() => OrgName);
			}
		}

		private string _orgSite;

		[SummaryItem]
		public string OrgSite
		{
			get { return _orgSite; }
			set
			{
				_orgSite = value;
				OnPropertyChanged(()=> OrgSite);
			}
		}

		public MaintenanceSummary(string orgNumber,string orgName, string orgSite)
		{
			OrgNo = orgNumber;
			OrgName = orgName;
			OrgSite = orgSite;
		}

		[SummaryLayout]
		public static void DefaultLayout(ISummaryLayoutBuilder builder)
		{
			builder.AddRow(Path<string>(x=> x.OrgNo));
			builder.AddRow(Path<string>(x => x.OrgName));
			builder.SetMaxLines(Path<string>(x => x.OrgName), 0);
		}

        [SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path<string>(x => x.OrgNo), Path<string>(x => x.OrgName));
            builder.SetMaxLines(Path<string>(x => x.OrgName), 0);
        }
	}
}
