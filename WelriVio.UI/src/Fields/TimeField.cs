using System;
using System.Globalization;

namespace WelriVio.UI.Fields
{
    /// <summary>
    /// Represents a field for a time of day.
    /// </summary>
    public class TimeField : Field
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TimeField()
        {
            FieldType = "TimeField";
        }

        /// <summary>
        /// Converts the underlying value in the current object to a string for display purposes.
        /// </summary>
        /// <param name="value">A value that could appear in the Value property.</param>
        /// <returns>
        /// A string representation of value for display purposes.
        /// If value is null or empty, this method might return a text
        /// constant such as "None" or (none).
        /// </returns>
        public override string FormatValue(object value)
        {
            // Only DateTime values get time-of-day formatting. Any other value falls back to the
            // base formatting.
            if (value is DateTime)
            {
                return FormatTime((DateTime)value);
            }
            else
            {
                return base.FormatValue(value);
            }
        }

        /// <summary>
        /// Formats a time to a string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>A string.</returns>
        public static string FormatTime(DateTime value)
        {
            // "t" is the culture's short time pattern. For example, 14:05 shows as "2:05 PM" in
            // en-US and "14:05" in de-DE.
            return value.ToString("t", CultureInfo.CurrentCulture);
        }
    }
}
