using System;
using TimeZoneConverter;
namespace WelriVio.Utility
{
    public static class TimeZoneConverterBase
    {
        public static TimeZoneInfo CurrentTimeZoneInfo
        {
            get
            {
                return TimeZoneInfo.Local;
            }
        }

        public static TimeZoneInfo UtcTimeZoneInfo
        {
            get
            {
                return TimeZoneInfo.Utc;
            }
        }

        //Converts give DateTime value to Utc DateTime form using given timezoneinfo.
        public static DateTime ConvertToUtc(DateTime dateTime, TimeZoneInfo currentTimeZone)
        {
            // Throws ArgumentException when dateTime.Kind is Local or Utc but does not match
            // currentTimeZone, or when the time falls in a skipped daylight-saving gap.
            return TimeZoneInfo.ConvertTimeToUtc(dateTime, currentTimeZone);
        }

        //Converts give Utc DateTime value to desired TimeZoneInfo.
        public static DateTime ConvertFromUtc(DateTime dateTimeInUtc, TimeZoneInfo changeToTimeZone)
        {
            // A dateTime of Kind Local throws; Unspecified is read as UTC.
            return TimeZoneInfo.ConvertTimeFromUtc(dateTimeInUtc, changeToTimeZone);
        }

        //Converts give Utc DateTime value to Current time zone.
        public static DateTime ConvertToCurrentTimeZoneFromUtc(DateTime dateTimeInUtc)
        {
            return ConvertFromUtc(dateTimeInUtc, CurrentTimeZoneInfo);
        }

        //Converts given local time to Utc.
        public static DateTime ConvertToUtcFromCurrentTimeZone(DateTime dateTime)
        {
            return ConvertToUtc(dateTime, CurrentTimeZoneInfo);
        }

        //Converts given datetime from given source tiemzone to target timezone.
        public static DateTime ConvertToDifferentTimeZone(DateTime dateTime, TimeZoneInfo sourceTimeZone, TimeZoneInfo targetTimeZone)
        {
            return TimeZoneInfo.ConvertTime(dateTime, sourceTimeZone, targetTimeZone);
        }

        //Converts Date from Utc to OtherTimeZone.
        public static DateTime ConvertFromUTCtoDifferentTimeZone(DateTime dateTime, TimeZoneInfo otherTimeZone)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(dateTime, otherTimeZone);
        }

        //Retrieves Time zone for UTC value.
        public static string GetTimeZoneOffset()
        {
            // TimeSpan text is "hh:mm:ss", with a leading "-" only when negative: "05:30:00" gives
            // "UTC +05:30", "-03:00:00" gives "UTC -03:00", and zero gives "UTC +00:00".
            var utcOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).ToString();

            if (utcOffset.Substring(0, 1) != "-")
            {
                return "UTC +" + utcOffset.Substring(0, 5);
            }
            return "UTC " + utcOffset.Substring(0, 6);
        }

        public static bool FindTimeZoneByName(string tzName, out TimeZoneInfo tzInfo)
        {
            // Accepts both IANA and Windows zone names; returns false and leaves tzInfo null when
            // the name is unknown.
            return TZConvert.TryGetTimeZoneInfo(tzName, out tzInfo);
        }
    }
}
