/*
 * Formats dates, relative times and item counts for display, builds query and parameter strings,
 * escapes the five XML special characters, and handles culture-aware case. The relative-time
 * methods subtract raw ticks from DateTime.Now and compare the seconds with the unit constants, so
 * results depend on the clock and assume the value is in local time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Weltador.Cloud.Client.Utils
{
    public static class Formatter
    {
        /// <summary>
        /// Supplies the current culture's number and date formats to string.Format; any other
        /// format request gets null.
        /// </summary>
        private class FormatProvider : IFormatProvider
        {
            public object GetFormat(Type formatType)
            {
                if (formatType == typeof(NumberFormatInfo))
                {
                    return NumberFormatInfo.CurrentInfo;
                }

                if (formatType == typeof(DateTimeFormatInfo))
                {
                    return DateTimeFormatInfo.CurrentInfo;
                }

                return null;
            }
        }

        /// <summary>
        /// Time units in seconds; Month is a fixed 30 days, which is 2,592,000 s.
        /// </summary>
        private const int Second = 1;
        private const int Minute = 60 * Second;
        private const int Hour = 60 * Minute;
        private const int Day = 24 * Hour;
        private const int Month = 30 * Day;

        /// <summary>
        /// Zero and one get fixed wording; negative counts fall to the default, so -2 gives "-2 new
        /// items".
        /// </summary>
        public static string GetUserFriendlyItemCount(int count)
        {
            switch (count)
            {
                case 0:
                    return "No items available yet";
                case 1:
                    return "One new item";
                default:
                    return $"{count} new items";
            }
        }

        /// <summary>
        /// Captured once, from the culture current when the type is first used; NormalizeString
        /// keeps using it even if the culture later changes.
        /// </summary>
        private static readonly TextInfo TextInfo = CultureInfo.CurrentCulture.TextInfo;
        private static readonly FormatProvider FrmPrv = new FormatProvider();

        private const string InvariantShortDateFormat = "yyyy/MM/dd";
        private const string UserFriendlyFixedDateFormat = "MMMM d - hh:mm tt";

        private const string StrAnd = "&";
        private const string StrAndhtml = "&amp;";
        private const string StrLess = "<";
        private const string StrLesshtml = "&lt;";
        private const string StrMore = ">";
        private const string StrMorehtml = "&gt;";
        private const string StrQuote = "\"";
        private const string StrQuotehtml = "&quot;";
        private const string StrApos = "'";
        private const string StrAposhtml = "&apos;";

        public static string FormatInvariantShortDate(DateTime? date)
        {
            if (!date.HasValue)
            {
                return string.Empty;
            }

            // With the invariant culture, the "/" in the pattern comes out as a literal slash.
            return date.Value.ToString(InvariantShortDateFormat, CultureInfo.InvariantCulture);
        }

        public static DateTime ParseInvariantShortDate(string shortDate)
        {
            // Throws FormatException unless the input matches yyyy/MM/dd exactly.
            return DateTime.ParseExact(shortDate, InvariantShortDateFormat, CultureInfo.InvariantCulture);
        }

        public static string FormatShortDate(DateTime? date)
        {
            if (!date.HasValue)
            {
                return string.Empty;
            }

            // The "d" specifier gives the current culture's short date pattern.
            return string.Format(FrmPrv, "{0:d}", date);
        }

        public static string FormatLongDate(DateTime? date)
        {
            if (!date.HasValue)
            {
                return string.Empty;
            }

            return string.Format(FrmPrv, "{0:d}", date);
        }

        public static string GetUserFriendlyFixedDateTime(DateTime? time)
        {
            if (!time.HasValue)
            {
                return string.Empty;
            }

            // Uses the thread's current culture; hh is a 12-hour clock paired with the AM/PM
            // designator.
            return time.Value.ToString(UserFriendlyFixedDateFormat);
        }

        public static string GetUserFiendlyMixedTime(DateTime? time, bool includeTimeComponent, bool dateMonthYearOrder)
        {
            if (!time.HasValue)
            {
                return string.Empty;
            }

            var timeVal = time.Value;
            // Negative for future times, which skips the relative words and falls through to the
            // dated formats.
            var elapsed = new TimeSpan(DateTime.Now.Ticks - timeVal.Ticks);
            var seconds = elapsed.TotalSeconds;
            var timeComponent = includeTimeComponent ? timeVal.ToString("hh:mm tt") : string.Empty;

            if (seconds >= 0)
            {
                // Counts the last 24 hours, not the calendar day: a time 9 hours ago is "today"
                // even if it was before midnight. Without a time component the result keeps a
                // trailing space.
                if (seconds < Day)
                {
                    return "today " + timeComponent;
                }

                if (seconds < 2 * Day)
                {
                    return "yesterday " + timeComponent;
                }

                if (seconds < 3 * Day)
                {
                    return "day before yesterday " + timeComponent;
                }
            }

            // Times in the current calendar year omit the year; dateMonthYearOrder puts the month
            // name first.
            if (timeVal.Year == DateTime.Today.Year)
            {
                if (dateMonthYearOrder)
                {
                    return timeVal.ToString(includeTimeComponent ? "MMMM dd - hh:mm tt" : "MMMM dd");
                }

                return timeVal.ToString(includeTimeComponent ? "dd MMMM - hh:mm tt" : "dd MMMM");
            }

            if (dateMonthYearOrder)
            {
                return timeVal.ToString(includeTimeComponent ? "yyyy MMMM dd - hh:mm tt" : "yyyy MMMM dd");
            }

            return timeVal.ToString(includeTimeComponent ? "dd MMMM yyyy - hh:mm tt" : "dd MMMM yyyy");
        }

        public static string GetUserFriendlyElapsedTime(DateTime? time)
        {
            if (!time.HasValue)
            {
                return string.Empty;
            }

            var elapsed = new TimeSpan(DateTime.Now.Ticks - time.Value.Ticks);
            var seconds = elapsed.TotalSeconds;

            // The time lies in the future.
            if (seconds < 0)
            {
                return "not yet";
            }

            if (seconds < 1 * Minute)
            {
                return "few seconds ago";
            }

            if (seconds < 2 * Minute)
            {
                return "a minute ago";
            }

            if (seconds < 45 * Minute)
            {
                // Covers 2 to 45 minutes; for example, 600 s gives elapsed.Minutes 10 and "10
                // minutes ago".
                return $"{elapsed.Minutes} {(elapsed.Minutes == 1 ? "minute" : "minutes")} ago";
            }

            if (seconds < 90 * Minute)
            {
                return "an hour ago";
            }

            if (seconds < 24 * Hour)
            {
                // Covers 90 minutes up to a day; for example, 6000 s (1 h 40 min) gives
                // elapsed.Hours 1 and "1 hour ago".
                return $"{elapsed.Hours} {(elapsed.Hours == 1 ? "hour" : "hours")} ago";
            }

            if (seconds < 48 * Hour)
            {
                return "yesterday";
            }

            if (seconds < 30 * Day)
            {
                // Covers 2 to 29 days; the 48-hour step above handles the first extra day.
                return $"{elapsed.Days} days ago";
            }

            if (seconds < 12 * Month)
            {
                // Days are floored to 30-day months: 45 days gives 1 and "one month ago", while 75
                // days gives 2.
                var months = Convert.ToInt32(Math.Floor((double) elapsed.Days / 30));
                return months > 1
                    ? $"{months} months ago"
                    : "one month ago";
            }

            {
                // Reached from 360 days on. Counts below 730 days floor to 0 or 1, and both give
                // "one year ago"; 800 days gives "2 years ago".
                var years = Convert.ToInt32(Math.Floor((double) elapsed.Days / 365));
                return years > 1
                    ? $"{years} years ago"
                    : "one year ago";
            }
        }

        public static string ReplaceNullWithEmpty(string value)
        {
            if (value != null)
            {
                return value;
            }

            return string.Empty;
        }

        public static string HttpEncode(string value)
        {
            // & is replaced first, so the ampersands in the entities added afterwards are not
            // escaped again.
            return value
                .Replace(StrAnd, StrAndhtml)
                .Replace(StrLess, StrLesshtml)
                .Replace(StrMore, StrMorehtml)
                .Replace(StrQuote, StrQuotehtml)
                .Replace(StrApos, StrAposhtml);
        }

        public static string HttpDecode(string value)
        {
            // &amp; is decoded last, so "&amp;lt;" becomes "&lt;" rather than "<".
            return value
                .Replace(StrLesshtml, StrLess)
                .Replace(StrMorehtml, StrMore)
                .Replace(StrQuotehtml, StrQuote)
                .Replace(StrAposhtml, StrApos)
                .Replace(StrAndhtml, StrAnd);
        }

        public static string ToQueryString(params object[] namesAndValues)
        {
            // An odd count means a name is missing its value, and the method throws.
            if (namesAndValues.Length % 2 == 0)
            {
                var parameters = new Dictionary<string, string>();
                for (var i = 0; i < namesAndValues.Length; i += 2)
                {
                    // A repeated name keeps its last value, and ToString turns each name and value
                    // into text.
                    parameters[namesAndValues[i].ToString()] = namesAndValues[i + 1].ToString();
                }

                return ToQueryString(parameters);
            }

            throw new ArgumentException(
                "The arguments are not in valid 'Name1, Value1, Name2, Value2, ...' form. Some element is missing");
        }

        public static string ToQueryString(this Dictionary<string, string> parameters)
        {
            IList<string> components = new List<string>();
            foreach (var key in parameters.Keys)
            {
                if (parameters[key].GetType() != typeof(List<string>))
                {
                    // Each pair becomes "$name=value" with both parts escaped; for example,
                    // ("top", 5, "skip", 10) gives "$top=5&$skip=10".
                    components.Add("$" + Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(parameters[key]));
                }
            }

            return string.Join("&", components.ToArray());
        }

        public static string ToParamString(this Dictionary<string, object> parameters)
        {
            IList<string> components = new List<string>();
            foreach (var key in parameters.Keys)
            {
                // String values are quoted and other values are not: {"Id": "A B", "Qty": 3} gives
                // "Id='A%20B',Qty=3".
                if (parameters[key].GetType() == typeof(string))
                {
                    components.Add(Uri.EscapeDataString(key) + "='" +
                                   Uri.EscapeDataString(parameters[key].ToString()) + "'");
                }
                else
                {
                    components.Add(Uri.EscapeDataString(key) + "=" +
                                   Uri.EscapeDataString(parameters[key].ToString()));
                }
            }

            return string.Join(",", components.ToArray());
        }

        public static string[] SplitLines(string multiLineText)
        {
            // CRLF is listed first so it counts as one break, and blank lines are dropped:
            // "a\r\n\r\nb" gives ["a", "b"].
            return multiLineText.Split(new[] {"\r\n", "\n"}, StringSplitOptions.RemoveEmptyEntries);
        }

        public static bool EqualsIgnoreCase(string a, string b)
        {
            // The comparison is culture-sensitive, and two nulls compare equal.
            return string.Equals(a, b, StringComparison.CurrentCultureIgnoreCase);
        }

        public static string NormalizeString(string s)
        {
            return s == null ? null : TextInfo.ToLower(s);
        }

        public static char NormalizeChar(char c)
        {
            // Uses the culture current at the time of the call, unlike NormalizeString.
            return char.ToLower(c, CultureInfo.CurrentCulture);
        }
    }
}
