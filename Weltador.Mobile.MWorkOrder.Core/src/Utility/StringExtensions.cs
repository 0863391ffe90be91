/*
 * Provides string helpers for number checks, placeholder substitution, star-to-null trimming, hex
 * conversion and letter-or-digit tests. Both regular expressions are built once as static fields
 * and shared by every call.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    public static class StringExtensions
    {
        /// <summary>
        /// Allows surrounding whitespace, an optional minus and an optional fraction of at least
        /// one digit: " -12.5 " matches, while "1e3", "+4" and ".5" do not.
        /// </summary>
        static readonly Regex _reNum = new Regex(@"^\s*\-?\d+(\.\d+)?\s*$");
        /// <summary>
        /// Placeholder names hold only ASCII letters, digits and underscores, so "{first-name}" is
        /// left as written.
        /// </summary>
        static readonly Regex _reParams = new Regex("{([A-Za-z0-9_]+)}");

        public static bool IsNumeric(this string str)
        {
            return !string.IsNullOrEmpty(str) && _reNum.Match(str).Success;
        }

        /// <summary>
        /// Accepts a dictionary of parameters, indexed by parameter name. Performs a best-effort
        /// replacement within the string of those parameters.
        /// e.g. for the string 'title = {name}', and a dictionary containing name => Fred, will
        /// return the string 'title = Fred'.
        /// </summary>
        public static string ReplaceParameters(this string str, IDictionary<string, string> parameters)
        {
            MatchEvaluator eval = match =>
            {
                var name = match.Groups[1].Value;
                string val;
                if (parameters.TryGetValue(name, out val))
                {
                    return val;
                }
                // A placeholder with no entry is replaced by empty text rather than left in place.
                return string.Empty;
            };

            return _reParams.Replace(str, eval);
        }
        
        public static string TrimStar(this string value)
        {
            if (string.IsNullOrEmpty(value) || value == "*")
            {
                return null;
            }

            return value;
        }

        public static string HexString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            char[] values = value.ToCharArray();
            string hexOutput = string.Empty;

            foreach (char letter in values)
            {
                // Each character becomes its UTF-16 code in uppercase hex without padding, so "A"
                // gives "41" and "\n" gives "A".
                hexOutput += string.Format("{0:X}", Convert.ToInt32(letter));
            }

            return hexOutput;
        }

        public static bool IsAllLetterOrDigit(this string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                foreach (char c in str.ToCharArray())
                {
                    if (!char.IsLetterOrDigit(c))
                    {
                        return false;
                    }
                }

                return true;
            }

            // Null or empty input gives false.
            return false;
        }
    }
}
