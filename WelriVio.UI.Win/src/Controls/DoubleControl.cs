/*
 * A numeric entry box that plugs into EntryTextBox's edit cycle and leaves all number handling to
 * DoubleField's static helpers. It asks the touch keyboard for a number layout, and passes
 * DecimalPlaces, IsSigned and NumberFormat to the helpers. Unfocused text uses NumberFormat, while
 * editing uses the unformatted form, so the user edits plain numbers and sees formatting only
 * after leaving the box. Changes to DecimalPlaces or NumberFormat redraw through UpdateText, which
 * has no effect while the box holds focus.
 */
using WelriVio.UI.Fields;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;
using WelriVio.Database;

namespace WelriVio.UI.Controls
{
    public class DoubleControl : EntryTextBox
    {
        public static readonly DependencyProperty DecimalPlacesProperty =
            DependencyProperty.Register(nameof(DecimalPlaces), typeof(object), typeof(DoubleControl), new PropertyMetadata(default(int?), OnDecimalPlacesChanged));

        /// <summary>
        /// Changing IsSigned has no callback: it affects cleaning and parsing only, not the text
        /// already shown.
        /// </summary>
        public static readonly DependencyProperty IsSignedProperty =
            DependencyProperty.Register(nameof(IsSigned), typeof(bool), typeof(DoubleControl), new PropertyMetadata(true));

        public static readonly DependencyProperty NumberFormatProperty =
            DependencyProperty.Register(nameof(NumberFormat), typeof(NumberFormat), typeof(DoubleControl), new PropertyMetadata(NumberFormat.Unformatted, OnNumberFormatChanged));


        public int? DecimalPlaces
        {
            get { return (int?)GetValue(DecimalPlacesProperty); }
            set { SetValue(DecimalPlacesProperty, value); }
        }

        /// <summary>
        /// Goes through UpdateText, so a change made while the user is editing appears only once
        /// OnLostFocus reformats.
        /// </summary>
        private static void OnDecimalPlacesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DoubleControl)d).UpdateText();
        }

        public bool IsSigned
        {
            get { return (bool)GetValue(IsSignedProperty); }
            set { SetValue(IsSignedProperty, value); }
        }

        public NumberFormat NumberFormat
        {
            get { return (NumberFormat)GetValue(NumberFormatProperty); }
            set { SetValue(NumberFormatProperty, value); }
        }

        private static void OnNumberFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DoubleControl)d).UpdateText();
        }

        public DoubleControl()
        {
            // The Number input scope asks the on-screen keyboard for its numeric layout; it does
            // not limit what can be typed.
            InputScope scope = new InputScope();
            scope.Names.Add(new InputScopeName(InputScopeNameValue.Number));
            this.InputScope = scope;
        }

        protected override string FormatValueForDisplay()
        {
            return Fields.DoubleField.FormatDouble((double?)Value, DecimalPlaces, NumberFormat);
        }

        /// <summary>
        /// Unformatted during editing, so the text the user starts from is the same form that
        /// TryParseText reads back.
        /// </summary>
        protected override string FormatValueForInput()
        {
            return Fields.DoubleField.FormatDouble((double?)Value, DecimalPlaces, Database.NumberFormat.Unformatted);
        }

        protected override string CleanInput(string input)
        {
            return Fields.DoubleField.CleanInput(input, null, DecimalPlaces, IsSigned);
        }

        /// <summary>
        /// On failure the output is null and false is returned. EntryTextBox then leaves Value as
        /// it is while typing, and on blur falls back to the value held when focus arrived.
        /// </summary>
        protected override bool TryParseText(string input, out object output)
        {
            double? parsedDouble;

            if (Fields.DoubleField.TryParseInput(input, DecimalPlaces, IsSigned, out parsedDouble))
            {
                output = parsedDouble;
                return true;
            }
            else
            {
                output = null;
                return false;
            }
        }
    }
}
