using WelriVio.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.Utility
{
    public class Utils
    {
        /// <summary>
        /// Gets the overview text for an address
        /// </summary>
        public static string GetAddressOverviewText(string address1, string address2, string city, string state, string zipCode)
        {
            // add the first address line. look for a number to indicate a street
            var lines = new List<string>();
            int addressLine = -1;
            // The second line is chosen over the first only when it contains a digit, which is
            // taken to mean a street.
            if (!string.IsNullOrWhiteSpace(address2) && address2.Cast<char>().Any(char.IsDigit))
                addressLine = 2;
            else if (!string.IsNullOrWhiteSpace(address1))
                addressLine = 1;

            if (addressLine == 1)
                lines.Add(address1);
            else if (addressLine == 2)
                lines.Add(address2);
            else
                lines.Add(String.Empty);

            // Ok, we'll have the city state and zip as the next lines, based on whether we have values
            // Do we have a city/state set?
            if (!string.IsNullOrWhiteSpace(city) && !string.IsNullOrWhiteSpace(state))
                lines.Add($"{city}, {state}");
            else if (!string.IsNullOrWhiteSpace(city))
                lines.Add(city);
            else if (!string.IsNullOrWhiteSpace(state))
                lines.Add(state);
            else
                lines.Add(string.Empty);

            // Do we have a zip?
            if (!string.IsNullOrWhiteSpace(zipCode))
                lines.Add(zipCode);
            else
                lines.Add(string.Empty);

            // Exactly three lines always come back, with blank placeholders kept, so callers can
            // rely on a fixed layout.
            return string.Join("\n", lines);
        }

        /// <summary>
        /// Gets the overview text for an address
        /// </summary>
        public static string GetFullAddressText(params string[] addressLines)
        {
            return GetFullAddressText(true, addressLines);
        }

        /// <summary>
        /// Gets the overview text for an address
        /// </summary>
        public static string GetFullAddressText(bool newLinesBetween, params string[] addressLines)
        {
            // Null or whitespace entries are dropped, so no empty lines or doubled separators
            // appear.
            var lines = addressLines.Where(x => !string.IsNullOrWhiteSpace(x));
            string delim = ", ";
            if (newLinesBetween)
                delim = "\r\n";

            return string.Join(delim, lines);
        }

        public static string GetTimeZoneDescriptor()
        {
            // use the # of hours and minutes for the local time offset. this is probably wrong for some locales, but we don't have a way to get
            // the actual time zone handy
            var localOffset = TimeZoneInfo.Local.BaseUtcOffset;
            // Negative hours already carry their own minus sign. A half-hour offset such as -3:30
            // shows both hours and minutes negative.
            string prefix = localOffset.Hours >= 0 ? "+" : String.Empty;
            // BaseUtcOffset leaves out daylight saving, so the label shows the standard offset all
            // year.
            return String.Format(Strings.TimeZoneFormat, prefix, localOffset.Hours, localOffset.Minutes);
        }

        public static int ConvertBytesToMb(long bytes)
        {
            // round this down
            const int scalingFactor = 1024 * 1024;
            // Integer division rounds toward zero. For example, 1,572,864 bytes gives 1, and a
            // negative byte count rounds toward zero.
            return (int)(bytes / (long)scalingFactor);
        }

        public static long ConvertMbToBytes(int mb)
        {
            const int scalingFactor = 1024;
            // Widening to long before multiplying avoids int overflow. For example, 4096 MB gives
            // 4,294,967,296 bytes.
            return (long)mb * scalingFactor * scalingFactor;
        }
    }
}
