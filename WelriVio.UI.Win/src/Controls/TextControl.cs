using WelriVio.Database;
using Windows.UI.Xaml;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Emulates the behavior of the mobile TextControl class.
    /// </summary>
    public class TextControl : EntryTextBox
    {
        /// <summary>
        /// Identifies the TextFormat dependency property.
        /// </summary>
        public readonly static DependencyProperty TextFormatProperty =
                            DependencyProperty.Register("TextFormat", typeof(TextFormats), typeof(TextControl), new PropertyMetadata(TextFormats.None));

        /// <summary>
        /// Gets or sets the supported text format.
        /// </summary>
        /// <value>
        /// A TextFormats instance.
        /// </value>
        public TextFormats TextFormat
        {
            get { return (TextFormats)GetValue(TextFormatProperty); }
            set { SetValue(TextFormatProperty, value); }
        }

        /// <summary>
        /// Cleans up the user input by removing unexpected line breaks and adapting
        /// the text to the expected format.
        /// </summary>
        /// <param name="input">
        /// The input to be cleaned.
        /// </param>
        /// <returns>
        /// The cleaned result.
        /// </returns>
        protected override string CleanInput(string input)
        {
            // Line breaks are removed only when the box is single-line, so pasted multi-line text
            // is joined into one line.
            if (!this.AcceptsReturn)
            {
                input = input.Replace("\n", string.Empty).Replace("\r", string.Empty);
            }

            // Invariant casing keeps the result the same whatever the user's culture is.
            if (TextFormat == TextFormats.Uppercase)
            {
                return input.ToUpperInvariant();
            }

            if (this.TextFormat == TextFormats.Lowercase)
            {
                return input.ToLowerInvariant();
            }

            return input;
        }
    }
}
