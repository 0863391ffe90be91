/*
 * Provides a date grouping key for lists that compares and displays by calendar day, plus event
 * arguments naming an item to scroll to.
 */
using System;

namespace WelriVio.UI.Lists
{
    public struct DateSection : IComparable
    {
        private DateTime? _date;

        public static DateSection Create(DateTime? date)
        {
            var section = new DateSection();
            if (date != null)
                section._date = date.Value.Date;
            return section;
        }

        public override string ToString()
        {
            return !_date.HasValue
                        ? string.Empty
                        : _date.Value.ToString("D", System.Globalization.CultureInfo.CurrentCulture);
        }

        public int CompareTo(object obj)
        {
            if (!(obj is DateSection))
                return 1;

            var other = (DateSection)obj;
            // A section without a date sorts before any dated one; any non-DateSection object,
            // null included, gives 1.
            return Nullable.Compare(_date, other._date);
        }
    }

    public class ScrollToItemEventArgs : EventArgs
    {
        public object Item { get; private set; }

        public ScrollToItemEventArgs(object item)
        {
            Item = item;
        }
    }
}
