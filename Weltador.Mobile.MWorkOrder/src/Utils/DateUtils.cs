/*
 * DateTime extensions for the start of a week and for month labels, all based on the current
 * culture.
 */
using System;
using System.Globalization;

namespace Weltador.Mobile.MWorkOrder.Utils
{
    public static class DateUtils
    {
        public static DateTime StartOfWeek(this DateTime dt)
        {
            // Uses culture's first day of the week for date calcs
            var culFirstDayWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;

            // Days past first day of week
            var diff = dt.DayOfWeek - culFirstDayWeek;
            // A negative difference wraps to the previous week. Example: with Monday as the first
            // day, a Sunday gives 0 - 1 = -1, which becomes 6, so six days are subtracted and the
            // time of day is dropped.
            if (diff < 0)
            {
                diff += 7;
            }

            return dt.AddDays(-1 * diff).Date;
        }

        public static string ToMonthName(this DateTime dt)
        {
            // The month name is localised by the current culture.
            var monthName = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(dt.Month);
            return $"{monthName}";
        }

        public static string ToMonthNameWithYear(this DateTime dt)
        {
            string monthName = dt.ToMonthName();
            return $"{monthName} {dt.Year}";
        }

    }
}
