/*
 * Edits a field as a whole number of type long. The keyboard is numeric and allows a sign, typed
 * text is parsed in the current culture, and the field's value is formatted with its StringFormat.
 */
using Android.Content;
using Android.Text;
using WelriVio.UI.Helpers;
using System.Globalization;

namespace WelriVio.UI.Fields
{
    internal class LongHandler : EntryFieldHandler
    {
        public LongHandler(Context context, Field field)
            : base(context, field)
        {
            InputType = InputTypes.ClassNumber | InputTypes.NumberFlagSigned;
        }


        public override bool TryParseText(string text, out object value)
        {
            long? val;
            // Passes null for isSigned, so a lone minus sign is accepted here.
            bool parsed = TryParseText(text, null, out val);
            value = val;
            return parsed;
        }

        public static bool TryParseText(string text, bool? isSigned, out long? value)
        {
            value = null;

            // Empty text counts as a valid parse to null, so clearing the box clears the value.
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }

            // Allow '-' by itself; it's valid while the user is typing.
            var format = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
            long intVal;
            // The lone culture negative sign is accepted with a null value unless isSigned is
            // false: "-" gives true and null, "42" gives 42, and "12a" gives false.
            if (isSigned != false && text == format.NegativeSign)
            {
                return true;
            }

            if (long.TryParse(text, out intVal))
            {
                value = intVal;
                return true;
            }

            return false;
        }

        protected override string GetTextFromFieldValue()
        {
            object value = Field.Value;
            if (value is long)
            {
                return ((long)value).ToString(Field.StringFormat, CultureInfo.CurrentCulture);
            }

            if (value is long?)
            {
                long? val = (long?)value;
                return val.HasValue ? val.Value.ToString(Field.StringFormat, CultureInfo.CurrentCulture) : string.Empty;
            }

            // Values of other types fall back to ToString, and null shows as empty text.
            return value != null ? value.ToString() : string.Empty;
        }
    }
}
