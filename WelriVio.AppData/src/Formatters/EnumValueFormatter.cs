/*
 * Maps stored enumeration values to display labels, built from either of two enumeration
 * descriptions. A value with no known label comes back as its own string form.
 */
using WelriVio.Database;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility;
using WelriVio.Utility.Formatters;
using System.Collections.Generic;

namespace WelriVio.AppData.Formatters
{
    internal sealed class EnumValueFormatter : IValueFormatter
    {
        private readonly Dictionary<object, string> _labels = new Dictionary<object, string>();

        public EnumValueFormatter(CpiEnumeration enumeration)
        {
            if (enumeration != null && enumeration.Labels != null)
            {
                foreach (CpiEnumerationLabel label in enumeration.Labels)
                {
                    // Null values and null labels become empty strings, and a repeated value keeps
                    // the label of its last entry.
                    _labels[label.Value ?? string.Empty] = label.Label ?? string.Empty;
                }
            }
        }

        public EnumValueFormatter(IMetaEnumeration enumeration)
        {
            if (enumeration != null && enumeration.Values != null)
            {
                foreach (IMetaEnumValue value in enumeration.Values)
                {
                    // The label prefers the display name, then the server value, then an empty
                    // string.
                    _labels[value.LocalValue ?? string.Empty] = value.DisplayName ?? value.ServerValue ?? string.Empty;
                }
            }
        }

        public string Format(object value)
        {
            string strValue = ObjectConverter.ToString(value);
            string strLabel;
            // A null string skips the lookup, and null is returned.
            if (strValue != null && _labels.TryGetValue(strValue, out strLabel))
            {
                return strLabel;
            }

            return strValue;
        }
    }
}
