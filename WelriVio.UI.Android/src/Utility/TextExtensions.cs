using System.Linq;
using System.Text;

namespace WelriVio.Utility
{
    /// <summary>
    /// Text as the Android screens show or accept it.
    /// </summary>
    public static class TextExtensions
    {
        /// <summary>
        /// Messages carry their line breaks escaped ("\n"); shown, they break the line.
        /// </summary>
        public static string FormatMessage(this string message)
        {
            return message?.Replace("\\n", "\n").Trim();
        }

        /// <summary>
        /// The text without the characters ContainsEmoji finds.
        /// </summary>
        public static string RemoveEmoji(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            var text = new StringBuilder();
            foreach (var rune in value.EnumerateRunes().Where(r => !IsEmoji(r)))
                text.Append(rune.ToString());
            return text.ToString();
        }

        private static bool IsEmoji(Rune rune) => rune.ToString().ContainsEmoji();
    }
}
