using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.UI.Controls;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// A summary of information about a historical task.
    /// </summary>
    [Summary]
    public class HistoricalTaskSummary : SummaryBase<HistoricalTaskSummary>
    {
        /// <summary>
        /// Kept as a constant alongside LargeLayoutName so that callers can refer to this layout by
        /// name.
        /// </summary>
        public const string SmallLayoutName = "";

        /// <summary>
        /// Must stay a compile-time constant because the SummaryLayout attribute on LargeLayout
        /// takes it as its name.
        /// </summary>
        public const string LargeLayoutName = "Large";
        
        private MobileObjectEiRow _mobileObjectEiRow;

        /// <summary>
        /// Basic information about the historical task
        /// </summary>
        [SummaryRowItem(IsPrimary = true)]
        public MobileObjectEiRow HistoricalTask
        {
            get { return _mobileObjectEiRow; }
            set
            {
                if (_mobileObjectEiRow != value)
                {
                    _mobileObjectEiRow = value;
                    OnPropertyChanged(() => HistoricalTask);
                }
            }
        }

        /// <summary>
        /// What the user said they wanted to do when they clicked to view historical task details
        /// </summary>
        public HistoricalExecutionInstancesNavParam.Intentions OriginatingIntention { get; private set; }

        /// <summary>
        /// Constructor Method
        /// </summary>
        /// <param name="mobileObjectEiRow">The <see cref="MobileObjectEiRow"/> data</param>
        /// <param name="intention"></param>
        public HistoricalTaskSummary(MobileObjectEiRow mobileObjectEiRow, HistoricalExecutionInstancesNavParam.Intentions intention)
        {
            HistoricalTask = mobileObjectEiRow;
            // Not shown in any layout. It is carried so that whatever handles this summary can act
            // on the user's intention.
            OriginatingIntention = intention;
        }

        /// <summary>
        /// The Default Layout for the lists
        /// </summary>
        /// <param name="builder"></param>
        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            // Work order number and task sequence share a row, which together place the task.
            builder.AddRow(
                Path(x => x.HistoricalTask.WoNo),
                Path(x => x.HistoricalTask.TaskSeq));

            builder.AddRow(
                Path(x => x.HistoricalTask.State));

            builder.AddRow(
                Path(x => x.HistoricalTask.Description));
        }

        /// <summary>
        /// The Large Layout for the expanded form
        /// </summary>
        /// <param name="builder"></param>
        [SummaryLayout(Name = LargeLayoutName)]
        public static void LargeLayout(ISummaryLayoutBuilder builder)
        {
            // This layout adds no rows of its own. It only moves these three labels inline, and
            // ExecutionInstanceSeq is not placed by DefaultLayout.
            builder.SetLabelLocation(Path(x => x.HistoricalTask.WoNo), LabelLocation.Left);
            builder.SetLabelLocation(Path(x => x.HistoricalTask.TaskSeq), LabelLocation.Left);
            builder.SetLabelLocation(Path(x => x.HistoricalTask.ExecutionInstanceSeq), LabelLocation.Left);
        }
    }
}
