/*
 * Converts names between underscore, space, title, Pascal and camel styles, and offers a few other
 * string helpers. Each style method passes the name through the private Words splitter and joins
 * the pieces in its own case and separator, so every style follows the same word boundaries.
 * UnderscoreToCamelCase differs: it scans a whole key text and converts only the names outside
 * apostrophe quotes. Most methods pass null through as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace WelriVio.Utility
{
    /// <summary>
    /// Name conversions between the naming styles of classes, tables, columns and labels. A name
    /// is split into words at '_', spaces and '-', and where a lower-case letter or digit meets an
    /// upper-case one ("OrderLine", "order_line" and "ORDER_LINE" give the same two words).
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Not anchored with ^ and $, so IsMatch finds an address anywhere inside a longer text.
        /// </summary>
        public static readonly Regex EmailRegex = new Regex(@"[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}");

        /// <summary>
        /// The scheme group is optional, so a bare host such as "example.com/path" matches too; an
        /// optional ":port" and a path run up to the first whitespace.
        /// </summary>
        public static readonly Regex UrlRegexOptionalPrefix = new Regex(@"((https?|ftp)://)?([A-Za-z0-9-]+\.)+[A-Za-z]{2,}(:\d+)?(/[^\s]*)?", RegexOptions.IgnoreCase);

        /// <summary>
        /// Group 1 holds the name between "${" and the first "}"; a "${" with no closing brace is
        /// not matched and stays in the text.
        /// </summary>
        private static readonly Regex ParamRegex = new Regex(@"\$\{([^}]+)\}");

        public static string ToLowerCaseUnderscore(this string value)
        {
            return value == null ? null : string.Join("_", Words(value).Select(w => w.ToLowerInvariant()));
        }

        public static string ToUpperCaseUnderscore(this string value)
        {
            return value == null ? null : string.Join("_", Words(value).Select(w => w.ToUpperInvariant()));
        }

        public static string ToTitleCaseUnderscore(this string value)
        {
            return value == null ? null : string.Join("_", Words(value).Select(Capitalize));
        }

        public static string ToTitleCaseSpace(this string value)
        {
            return value == null ? null : string.Join(" ", Words(value).Select(Capitalize));
        }

        /// <summary>
        /// "order_line" and "Start date" give "OrderLine" and "StartDate".
        /// </summary>
        public static string ToTitleCase(this string value)
        {
            return value == null ? null : string.Concat(Words(value).Select(Capitalize));
        }

        /// <summary>
        /// Like TitleCase, but the rest of each word keeps its case: "work_order_ID" gives
        /// "WorkOrderID".
        /// </summary>
        public static string ToPascalCase(this string value)
        {
            // Words never yields an empty word, so w[0] is always present; "ORDER_LINE" keeps its
            // capitals and gives "ORDERLINE".
            return value == null ? null : string.Concat(Words(value).Select(w => char.ToUpperInvariant(w[0]) + w.Substring(1)));
        }

        public static string ToCamelCase(this string value)
        {
            var pascal = value.ToPascalCase();
            // A null value comes back null from ToPascalCase and passes through; "work_order"
            // gives "workOrder".
            return string.IsNullOrEmpty(pascal) ? pascal : char.ToLowerInvariant(pascal[0]) + pascal.Substring(1);
        }

        /// <summary>
        /// Turns each name in a key text into camel case, leaving quoted values and the other
        /// characters alone: "WO_NO=5,SITE='A_B'" gives "woNo=5,site='A_B'".
        /// </summary>
        public static string UnderscoreToCamelCase(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            var result = new StringBuilder();
            var quoted = false;
            int i = 0;
            while (i < value.Length)
            {
                var c = value[i];
                // A name starts with a letter or '_' and runs over letters, digits and
                // underscores, so a digit-led value such as 5 is copied unchanged.
                if (!quoted && (char.IsLetter(c) || c == '_'))
                {
                    int start = i;
                    while (i < value.Length && (char.IsLetterOrDigit(value[i]) || value[i] == '_'))
                        i++;
                    // Empty pieces are dropped, so "WO__NO" and "_WO" split the same way as
                    // "WO_NO", and a name made only of underscores adds nothing.
                    var words = value.Substring(start, i - start).Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                    // The first word is lower-cased and the others pass through Capitalize, so
                    // "ORDER_ID" gives "orderId", not "orderID".
                    result.Append(string.Concat(words.Select((w, n) => n == 0 ? w.ToLowerInvariant() : Capitalize(w))));
                    continue;
                }
                // A doubled apostrophe inside a quoted value toggles twice and stays quoted: in
                // 'O''B' the inner "''" turns quoting off and on again.
                if (c == '\'')
                    quoted = !quoted;
                result.Append(c);
                i++;
            }
            return result.ToString();
        }

        public static string RemoveSuffix(this string value, string suffix)
        {
            // Compares ordinally and removes a single occurrence only: "ListListItem" with suffix
            // "Item" gives "ListList".
            return value != null && !string.IsNullOrEmpty(suffix) && value.EndsWith(suffix, StringComparison.Ordinal)
                ? value.Substring(0, value.Length - suffix.Length)
                : value;
        }

        /// <summary>
        /// Doubles each apostrophe, as a quoted OData key value needs.
        /// </summary>
        public static string HandleApostrophe(this string value)
        {
            return value?.Replace("'", "''");
        }

        public static string RemoveAllWhitespace(this string value)
        {
            return value == null ? null : new string(value.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }

        public static bool ContainsEmoji(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            // Runes join surrogate pairs, so a code point above 0xFFFF is tested as one value
            // rather than as two chars.
            foreach (var rune in value.EnumerateRunes())
            {
                if (rune.Value >= 0x1F000 || (rune.Value >= 0x2600 && rune.Value <= 0x27BF) || rune.Value == 0xFE0F)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Fills each ${name} in the text with the value given for that name.
        /// </summary>
        public static string ReplaceParams(this string value, Func<string, string> getValue)
        {
            // The evaluator receives only the name, so "Hello ${user}" calls getValue("user").
            return value == null ? null : ParamRegex.Replace(value, m => getValue(m.Groups[1].Value));
        }

        private static string Capitalize(string word)
        {
            // Lowers the rest of the word, so "ID" becomes "Id"; callers pass only non-empty
            // words.
            return char.ToUpperInvariant(word[0]) + word.Substring(1).ToLowerInvariant();
        }

        private static IEnumerable<string> Words(string value)
        {
            var word = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                var c = value[i];
                // Separators end the current word and are never part of one; runs of separators
                // produce no empty words.
                if (c == '_' || c == ' ' || c == '-')
                {
                    if (word.Length > 0)
                        yield return word.ToString();
                    word.Clear();
                    continue;
                }

                // A capital starts a new word after a lower-case letter or digit ("order2Line"
                // gives "order2", "Line"), or ends a run of capitals when a lower-case letter
                // follows it ("XMLFile" gives "XML", "File"), so "ORDER" stays one word.
                if (word.Length > 0 && char.IsUpper(c))
                {
                    var previous = value[i - 1];
                    var nextIsLower = i + 1 < value.Length && char.IsLower(value[i + 1]);
                    if (char.IsLower(previous) || char.IsDigit(previous) || (char.IsUpper(previous) && nextIsLower))
                    {
                        yield return word.ToString();
                        word.Clear();
                    }
                }
                word.Append(c);
            }
            if (word.Length > 0)
                yield return word.ToString();
        }
    }
}
