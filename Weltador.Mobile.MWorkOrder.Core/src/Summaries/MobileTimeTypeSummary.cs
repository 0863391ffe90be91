/*
 * Presents a mobile time type row as a summary with two layouts over the same two fields. The
 * default layout puts the description above the identifier, while the LookupField layout puts both
 * on one row.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    using WelriVio.UI.Summaries;
    using Weltador.Mobile.MWorkOrder.Data;

    [Summary]
    public class MobileTimeTypeSummary: SummaryBase<MobileTimeTypeSummary>
    {
        private MobileTimeTypeRow _timeType;
        
        [SummaryRowItem(IsPrimary = true)]
        public MobileTimeTypeRow TimeType
        {
            get { return _timeType; }

            set 
            { 
                // Skips the notification when != finds the new row equal to the current one, so
                // assigning the same row again raises nothing.
                if (this._timeType != value)
                {
                    _timeType = value;
                    OnPropertyChanged(() => TimeType);
                }
            }
        }

        public MobileTimeTypeSummary(MobileTimeTypeRow timeType)
        {
            TimeType = timeType;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.TimeType.TimeTypeDesc));
            builder.AddRow(Path(x => x.TimeType.TimeTypeId));
            builder.SetMaxLines(Path(x => x.TimeType.TimeTypeDesc), 0);
        }

        /// <summary>
        /// A named layout, chosen by the name LookupField instead of the default.
        /// </summary>
        [SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(
                Path(x => x.TimeType.TimeTypeDesc),
                Path(x => x.TimeType.TimeTypeId));
        }
    }
}
