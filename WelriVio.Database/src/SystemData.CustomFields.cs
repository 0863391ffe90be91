using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WelriVio.Database.Properties;
using WelriVio.Utility;

namespace WelriVio.Database
{
    /// <summary>
    /// The custom fields and enumerations the server defines for the tables. A custom field is
    /// matched to a row type by its table and attribute names, ignoring case and underscores, so
    /// "MOBILE_WORK_ORDER"/"CF$_PRIO" matches MobileWorkOrderRow and "Cf$Prio".
    /// </summary>
    public partial class SystemData
    {
        private ICustomField[] m_customFields = new ICustomField[0];
        private ICustomEnumeration[] m_customEnumerations = new ICustomEnumeration[0];
        private ILogger m_logger;

        public static ISystemData Create(IEnumerable<ICustomEnumeration> customEnumerations, IEnumerable<ICustomField> customFields,
            IEnumerable<ICustomRelation> customRelations, ILogger logger)
        {
            var result = new SystemData(logger);
            result.m_logger = logger;
            result.m_customEnumerations = (customEnumerations ?? Enumerable.Empty<ICustomEnumeration>()).Where(x => x != null).ToArray();
            result.m_customFields = (customFields ?? Enumerable.Empty<ICustomField>()).Where(x => x != null).ToArray();
            Interlocked.Exchange(ref g_instance, result);
            return result;
        }

        /// <summary>
        /// The field's own attribute name, or the name unchanged when no custom field matches.
        /// </summary>
        public string NormalisePropertyName(Type rowType, string propertyName)
        {
            var field = FindField(rowType, propertyName);
            return field == null ? propertyName : field.AttributeName;
        }

        /// <summary>
        /// Only static and enumeration-value defaults are known here; csv and expression defaults
        /// give null.
        /// </summary>
        public object GetDefaultValue(Type rowType, string propertyName)
        {
            var field = FindField(rowType, propertyName);
            if (field == null || string.IsNullOrEmpty(field.DefaultValue))
                return null;
            switch (field.DefaultValueType)
            {
                case CustomFieldDefValTypes.Static:
                case CustomFieldDefValTypes.EnumerationValue:
                    return ConvertValue(field, field.DefaultValue);
                default:
                    return null;
            }
        }

        public object ValidateCustomValue(Type rowType, string propertyName, object value)
        {
            var field = FindField(rowType, propertyName);
            return (field == null || value == null) ? value : ConvertValue(field, value);
        }

        private ICustomField FindField(Type rowType, string propertyName)
        {
            if (rowType == null || string.IsNullOrEmpty(propertyName))
                return null;
            var table = rowType.Name.RemoveSuffix("Row");
            return m_customFields.FirstOrDefault(x => SameName(x.TableName, table) && SameName(x.AttributeName, propertyName));
        }

        private static bool SameName(string a, string b)
        {
            return a != null && b != null &&
                string.Equals(a.Replace("_", string.Empty), b.Replace("_", string.Empty), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// An enumeration value is stored as its database value; a client value is mapped to it, and
        /// a value the enumeration does not hold is kept with a warning.
        /// </summary>
        private object ConvertValue(ICustomField field, object value)
        {
            switch (field.DataType)
            {
                case CustomFieldDataTypes.Number:
                    return field.MobileDataType == CustomFieldMobileDataType.Integer ? (object)ObjectConverter.ToLong(value) : ObjectConverter.ToDouble(value);
                case CustomFieldDataTypes.Date:
                    return ObjectConverter.ToDateTime(value);
                case CustomFieldDataTypes.Blob:
                    return ObjectConverter.ToByteArray(value);
                case CustomFieldDataTypes.Enumeration:
                    var text = ObjectConverter.ToString(value);
                    var values = m_customEnumerations.Where(x => string.Equals(x.Lu, field.Enumeration, StringComparison.OrdinalIgnoreCase)).ToArray();
                    var match = values.FirstOrDefault(x => x.DbValue == text) ?? values.FirstOrDefault(x => x.ClientValue == text);
                    if (match != null)
                        return match.DbValue;
                    if (values.Length > 0)
                        m_logger.Warning(Resources.CustomEnumValueMismatch);
                    return text;
                default:
                    var str = ObjectConverter.ToString(value);
                    if (field.MobileDataType == CustomFieldMobileDataType.UppercaseText)
                        return str.ToUpperInvariant();
                    if (field.MobileDataType == CustomFieldMobileDataType.LowercaseText)
                        return str.ToLowerInvariant();
                    return str;
            }
        }
    }
}
