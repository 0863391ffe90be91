/*
 * Handles numeric text entry for a DoubleField on Android. The constructor sets the keyboard input
 * type from the field's sign and decimal settings, and when the culture's decimal separator is not
 * "." it installs a key listener limited to digits, that separator and, for signed fields, minus.
 * ParseInput swaps "." for the culture separator when the Samsung keypad is active, and
 * TryParseText passes the result to DoubleField.TryParseInput.
 */
using System;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Provider;
using Android.Text;
using Android.Text.Method;
using Android.Widget;

namespace WelriVio.UI.Fields
{
    class DoubleFieldHandler : EntryFieldHandler
    {
        readonly bool _allowDecimals;
        /// <summary>
        /// True only when decimals are allowed and the current culture's separator is something
        /// other than ".".
        /// </summary>
        bool NeedToConvertDecimalSeparator => _allowDecimals && CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator != ".";

        /// <summary>
        /// Reads the secure default input method setting; when that setting is null the result is
        /// false.
        /// </summary>
        bool UsingSamsungKeyboard => Settings.Secure.GetString(View.Context.ContentResolver, "default_input_method")?.Contains("SamsungKeypad") ?? false;

        public DoubleFieldHandler(Context context, Field field) : base(context, field) {
            if (field is DoubleField doubleField)
            {
                InputType = InputTypes.ClassNumber;
                bool hasNegativeValues = false;
                if (doubleField.IsSigned)
                {
                    hasNegativeValues = true;
                    InputType |= InputTypes.NumberFlagSigned;
                }
                // A null DecimalPlaces leaves decimals allowed, so only a value of 0 or less turns
                // them off.
                if (doubleField.DecimalPlaces == null || doubleField.DecimalPlaces.Value > 0)
                {
                    _allowDecimals = true;
                    InputType |= InputTypes.NumberFlagDecimal;

                    // Restrict input to digits, the culture's decimal separator and, if signed, the minus sign
                    if (this.NeedToConvertDecimalSeparator == true)
                    {
                        // With "," as separator on a signed field, the accepted characters are
                        // ",1234567890-".
                        this.View.KeyListener = DigitsKeyListener.GetInstance($"{CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}1234567890{(hasNegativeValues ? "-" : "")}");
                    }
                }
            }
        }

        public override string ParseInput(string input)
        {
            if ((this.NeedToConvertDecimalSeparator == true) && this.UsingSamsungKeyboard && input.Contains("."))
            {
                input = input.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            }
            return base.ParseInput(input);
        }

        public override bool TryParseText(string text, out object value)
        {
            value = null;
            
            if (this.Field is DoubleField doubleField)
            {
                // Text whose only separator is its first character, such as ",5", is rejected on
                // the Samsung keypad and parsed normally otherwise.
                if ((text.StartsWith(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) == true) && (text.Count((char x) => { return x.ToString() == CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;}) == 1))
                {
                    if (this.UsingSamsungKeyboard == true)
                        return false;
                }
                // Text ending in the percent symbol is replaced by the field's current value
                // formatted for input before parsing.
                if (text.EndsWith(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol))
                {
                    text = GetEditingTextFromFieldValue();
                }
                if (DoubleField.TryParseInput(text, doubleField.DecimalPlaces, doubleField.IsSigned, out var dblVal))
                {
                    value = dblVal;
                    return true;
                }
            }

            return false;
        }

        protected override string GetEditingTextFromFieldValue()
        {
            if (this.Field is DoubleField doubleField)
            {
                return doubleField.FormatValueForInput();
            }
            // Fields other than DoubleField fall back to their value's string, or empty when the
            // value is null.
            return this.Field.Value?.ToString() ?? string.Empty;
        }
    }
}
