using System.Globalization;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Widget;
using Android.Views.InputMethods;

namespace WelriVio.UI.Fields
{
	/// <summary>
	/// Represents the Android renderer for the <see cref="int"/> field.
	/// </summary>
	internal class IntHandler : EntryFieldHandler
	{
		/// <summary>
		/// Initializes an instance of <see cref="IntHandler"/>.
		/// </summary>
		/// <param name="context">An <see cref="Android.Content.Context"/> object.</param>
		/// <param name="field">The field associated with this field handler.</param>
		public IntHandler(Context context, Field field) : base(context, field)
		{
			// The signed flag lets the keyboard offer a minus sign, which TryParseText then has to
			// accept on its own.
			InputType = InputTypes.ClassNumber | InputTypes.NumberFlagSigned;
		}

		/// <inheritdoc />
		public override bool TryParseText(string text, out object value)
		{
			var result = TryParseText(text, null, out int? parsedValue);
			value = parsedValue;

			return result;
		}
		
		/// <summary>
		/// Tries to parse the text into an <see cref="int"/>.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="isSigned">True for signed numbers, false for unsigned and <c>null</c> to allow both signed and unsigned.</param>
		/// <param name="value">The parsed value, or <c>null</c>.</param>
		/// <returns><c>true</c>, if the text was parsed; returns <c>false</c> otherwise.</returns>
		public static bool TryParseText(string text, bool? isSigned, out int? value)
		{
			value = null;

			// Empty or null text counts as a successful parse to null, which clears the field
			// value.
			if (string.IsNullOrEmpty(text))
			{
				// Clear the value
				return true;
			}

			var numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;

			// When isSigned is true or null, a lone negative sign for the current culture is
			// accepted. It yields a null value so that typing can continue toward a negative
			// number.
			if (isSigned != false && text == numberFormatInfo.NegativeSign)
			{
				// This is a special case for allowing the negative sign to be entered, but not parsed as a number
				return true;
			}

			// Uses the current culture. Text outside the int range, such as "2147483648", fails
			// here and returns false.
			if (int.TryParse(text, out int intValue))
			{
				value = intValue;
				return true;
			}

			// Failed to parse
			return false;
		}

		/// <inheritdoc />
		protected override string GetTextFromFieldValue()
		{
			var value = Field.Value;

			// Formats with the field's StringFormat in the current culture, so the shown text can
			// differ from the raw digits.
			if (value is int intValue)
				return intValue.ToString(Field.StringFormat, CultureInfo.CurrentCulture);

			if (value is int?)
			{
				var nullableValue = (int?)value;
				return nullableValue.HasValue
					? nullableValue.Value.ToString(Field.StringFormat, CultureInfo.CurrentCulture)
					: string.Empty;
			}

			// Non-int values fall back to ToString, and null becomes empty text.
			return value?.ToString() ?? string.Empty;
		}
	}
}
