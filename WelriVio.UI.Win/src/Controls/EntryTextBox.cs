/*
 * A text box with two modes, bound through the Value dependency property. While unfocused, Text
 * shows FormatValueForDisplay. On focus it switches to FormatValueForInput and listens to
 * TextChanged, where each edit is cleaned and every parseable text is pushed into Value at once.
 * On blur the final text is parsed: Value is committed on success, or reverted to its value at
 * focus on failure, and the display text is rebuilt. Subclasses change behavior only through the
 * four virtual hooks; the base treats any text as a string value.
 */
using WelriVio.UI.Fields;
using System.Linq;
using System.Globalization;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace WelriVio.UI.Controls
{
    public class EntryTextBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(EntryTextBox), new PropertyMetadata(null, OnValueChanged));

        /// <summary>
        /// Snapshot of Value taken when focus arrives, used by OnLostFocus to revert when the final
        /// text does not parse.
        /// </summary>
        private object _originalValue;

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EntryTextBox)d).OnValueChanged(e.OldValue, e.NewValue);
        }

        public EntryTextBox()
        {
        }

        protected virtual void OnValueChanged(object oldValue, object newValue)
        {
            UpdateText();
        }

        protected void UpdateText()
        {
            // Skipped while focused because each parse in EntryTextBox_TextChanged sets Value,
            // which calls back here. Rewriting Text then would overwrite what the user is typing.
            if (FocusManager.GetFocusedElement() != this)
            {
                this.Text = FormatValueForDisplay();
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            _originalValue = this.Value;
            string formattedText = FormatValueForInput();

            if (this.Text != formattedText)
            {
                // The caret is kept but clamped. Example: a caret at 8 in a displayed "1,234.50"
                // becomes 6 when the input form is the six-character "1234.5".
                int prevSelection = this.SelectionStart;
                if (prevSelection > formattedText.Length)
                {
                    prevSelection = formattedText.Length;
                }
                this.Text = formattedText;
                // Focus by keyboard selects everything for quick replacement; focus by pointer or
                // code keeps the clamped caret.
                if (FocusState == FocusState.Keyboard)
                {
                    SelectAll();
                }
                else
                {
                    this.Select(prevSelection, 0);
                }
            }

            // The handler is attached only for the length of a focus and removed first thing in
            // OnLostFocus, so edits from code while unfocused are neither cleaned nor parsed.
            this.TextChanged += EntryTextBox_TextChanged;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            this.TextChanged -= EntryTextBox_TextChanged;

            object parsedValue;
            if (TryParseText(base.Text, out parsedValue))
            {
                this.Value = parsedValue;
            }
            else
            {
                this.Value = _originalValue;
            }

            // Set explicitly because assigning a Value equal to the current one raises no change
            // callback, which would leave the input form on screen.
            this.Text = FormatValueForDisplay();
            _originalValue = null;
        }

        private void EntryTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clean up the input and fix any resulting cursor issues
            string oldInput = this.Text;
            // Example: typing "12a" with the caret at 3, where the cleaner drops letters, gives
            // "12"; the caret is then clamped to 2, the end of the text.
            string newInput = CleanInput(oldInput);
            if (oldInput != newInput)
            {
                int curPos = this.SelectionStart;
                this.Text = newInput;

                if (curPos > newInput.Length)
                {
                    curPos = newInput.Length;
                }
                this.Select(curPos, 0);
            }

            // Try to update the model value from input
            object output;

            // A failed parse leaves Value at its last good state while typing; OnLostFocus decides
            // the final value.
            if (TryParseText(this.Text, out output))
            {
                this.Value = output;
            }
        }

        protected virtual string CleanInput(string input)
        {
            return input;
        }

        protected virtual string FormatValueForInput()
        {
            return this.Value?.ToString() ?? string.Empty;
        }

        protected virtual string FormatValueForDisplay()
        {
            return FormatValueForInput();
        }

        protected virtual bool TryParseText(string input, out object output)
        {
            output = input;
            return true;
        }

        /// <summary>
        /// Keeps digits anywhere and the culture's negative sign only as the first character.
        /// Example: "-1a2-3" gives "-123", and "" gives "". char.IsDigit also accepts non-ASCII
        /// Unicode decimal digits, and a negative sign longer than one character never matches.
        /// </summary>
        protected static string CleanIntegerInput(string input)
        {
            var numberFormat = CultureInfo.CurrentCulture.NumberFormat;
            string result = string.Empty;
            for (int i = 0; i < input.Length; i += 1)
            {
                char c = input[i];

                if (i == 0)
                {
                    if (c.ToString() == numberFormat.NegativeSign)
                    {
                        result += c.ToString();
                    }
                    else if (char.IsDigit(c))
                    {
                        result += c.ToString();
                    }
                }
                else if (char.IsDigit(c))
                {
                    result += c.ToString();
                }
            }

            return result;
        }
    }
}
