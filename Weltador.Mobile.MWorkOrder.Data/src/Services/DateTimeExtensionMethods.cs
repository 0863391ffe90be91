/*
 * Extension that measures the span between two nullable DateTimes in a chosen unit, returning null
 * when either value is missing.
 */
using System;


namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    public static class DateTimeExtensionMethods
    {
        /// <summary>
        /// The result is finish minus start, so it is negative when finish comes before start; the
        /// unit defaults to milliseconds.
        /// </summary>
        public static double? GetDurationTo(this DateTime? startTime, DateTime? finishTime, DurationUnits timeUnits = DurationUnits.MILLISEC)
        {
            if (!startTime.HasValue || !finishTime.HasValue)
            {
                return null;
            }
            // Example: start 10:00 and finish 09:30 give -30 minutes, which is -1,800,000 with the
            // default MILLISEC.
            var duration = finishTime.Value - startTime.Value;
            if (duration != null)
            {
                switch (timeUnits)
                {
                    case DurationUnits.MILLISEC:
                        return duration.TotalMilliseconds;
                    case DurationUnits.SEC:
                        return duration.TotalSeconds;
                    case DurationUnits.MIN:
                        return duration.TotalMinutes;
                    case DurationUnits.HOURS:
                        return duration.TotalHours;
                    case DurationUnits.DAYS:
                        return duration.TotalDays;
                    // Any DurationUnits value without its own case is reported in hours.
                    default:
                        return duration.TotalHours;
                }
            }
            else
            {
                return null;
            }
        }
    }
}
