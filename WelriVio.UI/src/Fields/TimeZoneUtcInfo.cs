/*
 * Plain holder for a title, time zone text and a converted date-time string.
 */
using System;

namespace WelriVio.UI.Fields
{
    public class TimeZoneUtcInfo
    {
        public string Title { get; set; }

        public string TimeZoneInfo { get; set; }
        public string CovertedDateTimeValue { get; set; }
    }
}
