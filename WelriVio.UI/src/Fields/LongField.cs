using System;
using System.Globalization;

namespace WelriVio.UI.Fields
{
    /// <summary>
    /// An LongField represents an editable 64-bit integer value.
    /// </summary>
    public class LongField : SliderCapableEntryField, ISignedField
    {
        private bool _isSigned;

        /// <summary>
        /// Initializes a new signed integer field.
        /// </summary>
        public LongField()
        {
            FieldType = nameof(LongField);
            // The slider range defaults to the full Int64 range.
            MinimumSliderValue = long.MinValue;
            MaximumSliderValue = long.MaxValue;
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public bool IsSigned
        {
            get => _isSigned;
            set
            {
                if (_isSigned != value)
                {
                    _isSigned = value;
                    OnPropertyChanged(nameof(IsSigned));
                }
            }
        }

        /// <summary>
        /// Determines whether the provided input string is a valid Int64 with respect 
        /// to the current culture, writing a corresponding nullable Int64 into value.
        /// </summary>
        /// <param name="input">The user input as a string.</param>
        /// <param name="isSigned">If set to <c>true</c> is signed, else is unsigned.</param>
        /// <param name="value">The parsed value.</param>
        /// <returns><c>true</c> if the input is valid, else <c>false</c>.</returns>
        public static bool TryParseInput(string input, bool? isSigned, out long? value)
        {
            // Empty input is valid and yields null, so the field can be cleared.
            value = null;

            if (string.IsNullOrEmpty(input))
            {
                return true;
            }

            // accept input that is just a negative sign, unless the field is unsigned
            var numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;
            // A lone negative sign is accepted as unfinished input with a null value; a null
            // isSigned is treated as signed.
            if (isSigned != false && input == numberFormatInfo.NegativeSign)
            {
                return true;
            }

            // NumberStyles.Any allows group separators, currency symbols and exponents in the
            // current culture; values outside Int64 fail.
            if (long.TryParse(input, NumberStyles.Any, CultureInfo.CurrentCulture, out long data))
            {
                value = data;
                return true;
            }

            return false;
        }
    }
}
