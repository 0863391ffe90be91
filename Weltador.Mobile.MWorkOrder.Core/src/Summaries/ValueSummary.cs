/*
 * Wraps a single string as a summary with one item, laid out as a single row.
 */
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class ValueSummary : SummaryBase<ValueSummary>
    {
        string _value;

        [SummaryItem]
        public string Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged(() => Value);
                }
            }
        }

        public ValueSummary(string value)
        {
            // Assigns the field directly, so construction raises no PropertyChanged; later changes
            // through Value do, but only when the new string differs.
            _value = value;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.Value));
        }
    }
}
