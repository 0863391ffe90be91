/*
 * Maps value descriptions to an IValueFormatter. One overload of For reads a metadata member's
 * enumeration and CLR column type, and the other reads a CPI field's data type. FormatValue
 * chooses by the runtime type of a value. Every path that matches nothing falls back to
 * OrdinalValueFormatter.Instance.
 */
using System;
using WelriVio.Database;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility.Formatters;

namespace WelriVio.AppData.Formatters
{
    /// <summary>
    /// Picks the formatter that shows an attribute's values: labels for enumerations and
    /// booleans, number and date formats by the attribute's type.
    /// </summary>
    public static class AttributeFormatter
    {
        public static IValueFormatter For(IMetaDataMember member)
        {
            // The enumeration is checked first, so an enumerated column gets labels whatever its
            // column type.
            if (member.Enumeration != null)
                return new EnumValueFormatter(member.Enumeration);

            // Nullable types are unwrapped, so a bool? column is formatted like bool.
            var type = Nullable.GetUnderlyingType(member.ColumnType) ?? member.ColumnType;
            if (type == typeof(bool))
                return new BooleanFormatter(null, null);
            if (type == typeof(DateTime))
                return new DateFormatter(member.DateFormat);
            // Integer types match none of these checks and use the ordinal formatter.
            if (type == typeof(double) || type == typeof(decimal) || type == typeof(float))
                return new DoubleFormatter(member.Scale, member.NumberFormat);

            return OrdinalValueFormatter.Instance;
        }

        public static IValueFormatter For(IMetadata metadata, string projectionName, CpiField fieldDef)
        {
            // A null fieldDef gives a null Datatype, which matches no case and goes to the
            // default.
            switch (fieldDef?.Datatype)
            {
                case CpiDataType.Boolean:
                    return new BooleanFormatter(fieldDef);
                case CpiDataType.Number:
                    return new DoubleFormatter(metadata, projectionName, fieldDef);
                case CpiDataType.Enumeration:
                    CpiEnumeration enumeration = null;
                    if (fieldDef.Enumeration != null)
                        metadata.FindProjection(projectionName)?.Enumerations?.TryGetValue(fieldDef.Enumeration, out enumeration);
                    return new EnumValueFormatter(enumeration);
                case CpiDataType.Date:
                    return new DateFormatter(DateFormats.Date);
                case CpiDataType.Time:
                    return new DateFormatter(DateFormats.Time);
                case CpiDataType.Timestamp:
                // Both timestamp kinds share the date-and-time format.
                case CpiDataType.TimestampUtc:
                    return new DateFormatter(DateFormats.DateTime);
                default:
                    return OrdinalValueFormatter.Instance;
            }
        }

        /// <summary>
        /// Formats a value by its own type when no attribute describes it.
        /// </summary>
        public static string FormatValue(object value)
        {
            switch (value)
            {
                case bool _:
                    return new BooleanFormatter(null, null).Format(value);
                case DateTime _:
                    return new DateFormatter(DateFormats.DateTime).Format(value);
                case double d:
                    // Only double gets number formatting here. float and decimal values fall
                    // through to the ordinal formatter.
                    return DoubleFormatter.Format(d, null, NumberFormat.Unformatted);
                default:
                    return OrdinalValueFormatter.Instance.Format(value);
            }
        }
    }
}
