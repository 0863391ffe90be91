/*
 * Formats double values for display using a number format and an optional count of decimal places.
 * The field-based constructor reads the scale from the attribute definition found in metadata and
 * maps the field's format setting, while the second constructor takes both values directly.
 * Format(object) then sends doubles to the static Format and all other values to the ordinal
 * formatter.
 */
using WelriVio.Database;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility.Formatters;
using System;
using System.Globalization;

namespace WelriVio.AppData.Formatters
{
    public sealed class DoubleFormatter : IValueFormatter
    {
        private readonly int? _decimalPlaces;
        private readonly NumberFormat _format;

        public DoubleFormatter(IMetadata metadata, string projectionName, CpiField fieldDef)
        {
            if (fieldDef == null)
            {
                throw new ArgumentNullException("fieldDef");
            }

            // When the attribute is not found or has no scale, _decimalPlaces stays null, which
            // later selects the F16 path.
            CpiAttribute attrDef = metadata.FindAttribute(projectionName, fieldDef.Entity, fieldDef.Attribute);
            if (attrDef != null)
            {
                if (attrDef.Scale.HasValue)
                {
                    _decimalPlaces = attrDef.Scale.Value;
                }
            }

            // Without a format setting, _format keeps the enum's default value; any setting other
            // than Percent or Decimal becomes Unformatted.
            if (fieldDef.Format.HasValue)
            {
                switch (fieldDef.Format.Value)
                {
                    case CpiFormat.Percent:
                        _format = NumberFormat.Percentage;
                        break;
                    case CpiFormat.Decimal:
                        _format = NumberFormat.Decimal;
                        break;
                    default:
                        _format = NumberFormat.Unformatted;
                        break;
                }
            }
        }

        public DoubleFormatter(int? decimalPlaces, NumberFormat format)
        {
            _decimalPlaces = decimalPlaces;
            _format = format;
        }

        public string Format(object value)
        {
            if (value is double)
            {
                double dValue = (double)value;
                return Format(dValue, _decimalPlaces, _format);
            }

            return OrdinalValueFormatter.Instance.Format(value);
        }

        /// <summary>
        /// Percentage, Decimal and Currency ignore decimalPlaces. They use the current culture,
        /// so for example 0.25 with "P" gives "25.00 %" in some cultures.
        /// </summary>
        public static string Format(double value, int? decimalPlaces, NumberFormat format)
        {
            if (format == NumberFormat.Percentage)
            {
                return value.ToString("P");
            }
            else if (format == NumberFormat.Decimal)
            {
                return value.ToString("N");
            }
            else if (format == NumberFormat.Currency)
            {
                return value.ToString("F2");
            }
            else
            {
                string result;
                // Only counts from 0 to 16 are used; a null, negative or larger count, such as 20,
                // falls back to F16 followed by trimming.
                if (decimalPlaces.HasValue && decimalPlaces.Value >= 0 && decimalPlaces.Value <= 16)
                {
                    // NOTE: Measure text can be forced by using c# formatting: http://msdn.microsoft.com/en-us/library/0c899ak8.aspx
                    //       (e.g. F2 for two decimal places, E for measure. Do we need a custom text to string conversion for this???).
                    result = value.ToString("F" + decimalPlaces.Value.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentCulture);
                    // Zero places returns untouched because there is no decimal separator, so the
                    // zero trim below would eat integer digits: 100 formatted with F0 is "100" and
                    // would become "1".
                    if (decimalPlaces.Value == 0)
                    {
                        return result;
                    }
                }
                else
                {
                    // NOTE: Decimal precision is limited to 15: http://msdn.microsoft.com/en-us/library/system.double.tostring.aspx
                    result = value.ToString("F16", CultureInfo.CurrentCulture);
                }

                // Trailing zeros go first, then the separator, so with two places 1.50 becomes
                // "1.5" and 2.00 becomes "2." and then "2"; the separator stops the zero trim, so
                // "100.00" keeps its integer zeros.
                result = result.TrimEnd('0');
                result = result.TrimEnd(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToCharArray());
                return result;
            }
        }
    }
}
