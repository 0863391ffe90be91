using System;
using System.Globalization;
using WelriVio.Database;
using WelriVio.Utility.Formatters;

namespace WelriVio.AppData.Formatters
{
    /// <summary>
    /// Shows dates and times in fixed patterns, so text searches match the same text in memory
    /// and in the database.
    /// </summary>
    public sealed class DateFormatter : IValueFormatter
    {
        private readonly string _formatString;

        public DateFormatter(DateFormats dateFormat)
        {
            _formatString = DateFormatToFormatString(dateFormat);
        }

        public static string DateFormatToFormatString(DateFormats dateFormat)
        {
            switch (dateFormat)
            {
                case DateFormats.Date:
                    return "yyyy-MM-dd";
                case DateFormats.Time:
                    return "HH:mm";
                default:
                    return "yyyy-MM-dd HH:mm";
            }
        }

        public string Format(object value)
        {
            if (value is DateTime dateTime)
                return dateTime.ToString(_formatString, CultureInfo.CurrentCulture);

            return OrdinalValueFormatter.Instance.Format(value);
        }
    }
}
