using System;
using System.Globalization;

namespace WelriVio.UI.Fields
{
    /// <summary>
    /// Represents an editable integer value field.
    /// </summary>
    public class IntField : SliderCapableEntryField, ISignedField
    {
        private bool _isSigned;

        /// <summary>
        /// Initializes a new signed integer field.
        /// </summary>
        public IntField()
        {
            FieldType = nameof(IntField);
            // The slider range defaults to the full Int32 range.
            MinimumSliderValue = int.MinValue;
            MaximumSliderValue = int.MaxValue;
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
        /// Determines whether the provided input string is a valid Int32 with respect 
        /// to the current culture, writing a corresponding nullable Int32 into value.
        /// </summary>
        /// <param name="input">The user input as a string.</param>
        /// <param name="isSigned">If set to <c>true</c> is signed, else is unsigned.</param>
        /// <param name="value">The parsed value.</param>
        /// <returns><c>true</c> if the input is valid, else <c>false</c>.</returns>
        public static bool TryParseInput(string input, bool? isSigned, out int? value)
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
            // current culture; values outside Int32 fail.
            if (int.TryParse(input, NumberStyles.Any, CultureInfo.CurrentCulture, out int data))
            {
                value = data;
                return true;
            }

            return false;
        }
    }
}
