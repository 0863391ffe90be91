/*
 * Converts values to and from invariant text and primitive types, so stored or sent values do not
 * depend on the current culture. ToString is the base text form: ToPrettyString builds on it for
 * logs, and ToGuid parses its output. The numeric and boolean extension methods hand off to
 * System.Convert with the invariant culture, where a null value gives zero or false. ToDateTime
 * and ToByteArray reverse the ticks and Base64 forms used for storage.
 */
using System;
using System.Globalization;

namespace WelriVio.Utility
{
    /// <summary>
    /// Culture-independent conversions between stored, sent and shown values.
    /// </summary>
    public static class ObjectConverter
    {
        /// <summary>
        /// Uppercase F drops trailing zeros and the dot: half a second past 12:30:05 is written
        /// "…T12:30:05.5", and a whole second has no fraction. Neither Kind nor offset is written.
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.FFFFFFF";

        /// <summary>
        /// Invariant text: dates as yyyy-MM-ddTHH:mm:ss with any fraction, byte arrays as Base64,
        /// enums by name. Null stays null.
        /// </summary>
        public static string ToString(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string s:
                    return s;
                // Matched before IFormattable so this format is used instead of the culture's
                // general date pattern.
                case DateTime dt:
                    return dt.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
                case byte[] bytes:
                    return Convert.ToBase64String(bytes);
                // Numbers come out as, for example, "1.5" rather than "1,5". Enums are
                // IFormattable and, with a null format, print their name.
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        /// <summary>
        /// Text for logs: NULL, strings quoted, byte arrays by length.
        /// </summary>
        public static string ToPrettyString(object value)
        {
            switch (value)
            {
                case null:
                    return "NULL";
                case string s:
                    return "'" + s + "'";
                case byte[] bytes:
                    // A 3-byte array prints "byte[3]", so no content reaches the log.
                    return "byte[" + bytes.Length.ToString(CultureInfo.InvariantCulture) + "]";
                default:
                    return ToString(value);
            }
        }

        public static bool ToBoolean(this object value)
        {
            return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        public static short ToShort(this object value)
        {
            return Convert.ToInt16(value, CultureInfo.InvariantCulture);
        }

        public static int ToInt(this object value)
        {
            // Fractions are rounded to the nearest even number, so 2.5 gives 2 and 3.5 gives 4.
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public static long ToLong(this object value)
        {
            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        public static double ToDouble(this object value)
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public static decimal ToDecimal(this object value)
        {
            return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        public static bool TryParse(string value, out double result)
        {
            // Float allows a sign, a decimal point, an exponent and surrounding spaces, but not
            // group separators: "1e3" gives 1000, while "1,000" fails.
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// A long is read as ticks (the stored form) and text as an invariant date.
        /// </summary>
        public static DateTime ToDateTime(this object value)
        {
            switch (value)
            {
                case DateTime dt:
                    return dt;
                // Only a boxed long counts as ticks; an int falls through to Convert.ToDateTime,
                // which throws InvalidCastException.
                case long ticks:
                    return ToDateTime(ticks);
                case DateTimeOffset dto:
                    // Takes the clock time and drops the offset, giving Kind Unspecified.
                    return dto.DateTime;
                case string s:
                    // RoundtripKind reads a trailing Z as Utc and converts an offset to Local.
                    // Text with neither, as ToString writes it, stays Unspecified.
                    return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                default:
                    return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
            }
        }

        public static DateTime ToDateTime(long ticks)
        {
            // Ticks outside the DateTime range throw ArgumentOutOfRangeException.
            return new DateTime(ticks);
        }

        /// <summary>
        /// Keeps only the time of day, on day one of year one.
        /// </summary>
        public static DateTime ToTime(DateTime value)
        {
            // The Kind is kept, and the day is dropped so times from different days compare by
            // time of day alone.
            return new DateTime(value.TimeOfDay.Ticks, value.Kind);
        }

        public static Guid ToGuid(this object value)
        {
            switch (value)
            {
                case Guid guid:
                    return guid;
                case byte[] bytes:
                    // Needs exactly 16 bytes, in the layout Guid.ToByteArray produces, which is
                    // also how ToByteArray below writes a Guid.
                    return new Guid(bytes);
                default:
                    // Other values go through invariant text. A null value gives null text, which
                    // Guid.Parse rejects with an exception.
                    return Guid.Parse(ToString(value));
            }
        }

        /// <summary>
        /// Text is read as Base64; null stays null.
        /// </summary>
        public static byte[] ToByteArray(this object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case byte[] bytes:
                    return bytes;
                case string s:
                    // Text that is not valid Base64 throws FormatException.
                    return Convert.FromBase64String(s);
                case Guid guid:
                    return guid.ToByteArray();
                default:
                    throw new InvalidCastException("Cannot convert " + value.GetType().FullName + " to byte[]");
            }
        }
    }
}
