using System;

namespace WelriVio.UI.Fields
{
    /// <summary>
    /// A date and time kept in UTC and shown in the device's time.
    /// </summary>
    public class DateTimeFieldUtc : DateTimeField
    {
        public override string FormatValue(object value)
        {
            if (value is DateTime dateTime)
            {
                return FormatDateTime(DateTime.SpecifyKind(dateTime, DateTimeKind.Utc).ToLocalTime());
            }

            return base.FormatValue(value);
        }
    }
}
