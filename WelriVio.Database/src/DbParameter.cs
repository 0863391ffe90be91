/*
 * Serves as the base for a named query parameter whose stored value is coerced, on every
 * assignment, to the type that ValueCode selects. Derived classes supply the name, type code,
 * enumeration metadata and other descriptors, and may override ValidateValue to change the
 * coercion. ToString renders the parameter for display and handles null separately.
 */
using System;
using System.Globalization;
using WelriVio.Utility;
using WelriVio.Localization;
using TypeCode = WelriVio.Utility.TypeCode;

namespace WelriVio.Database
{
    public abstract class DbParameter
    {
        public abstract string Name { get; }
        public abstract TypeCode ValueCode { get; }
        public abstract int ValueIndex { get; }
        public abstract IMetaEnumeration Enumeration { get; }
        public abstract string Id { get; }

        protected DbParameter()
        {
        }

        /// <summary>
        /// Assigning runs ValidateValue, so the getter returns the converted value rather than the
        /// object that was passed in.
        /// </summary>
        public object Value
        {
            get { return m_value; }
            set { m_value = ValidateValue(value); }
        }

        /// <summary>
        /// Null passes through for every type code; any other value is converted by ObjectConverter
        /// according to ValueCode, so Int32 gives an int via ToInt. Codes without a case throw
        /// ArgumentOutOfRangeException, as does Enumeration when no enumeration metadata is
        /// supplied.
        /// </summary>
        protected virtual object ValidateValue(object value)
        {
            object result;
            if (value == null)
            {
                result = null;
            }
            else
            {
                switch (ValueCode)
                {
                    case TypeCode.Boolean:
                        result = ObjectConverter.ToBoolean(value);
                        break;
                    case TypeCode.ByteArray:
                        result = ObjectConverter.ToByteArray(value);
                        break;
                    case TypeCode.DateTime:
                        result = ObjectConverter.ToDateTime(value);
                        break;
                    case TypeCode.Decimal:
                        result = ObjectConverter.ToDecimal(value);
                        break;
                    case TypeCode.Double:
                        result = ObjectConverter.ToDouble(value);
                        break;
                    case TypeCode.Enumeration:
                        if (Enumeration == null)
                        {
                            throw new ArgumentOutOfRangeException(nameof(value));
                        }
                        // The enumeration metadata maps the value to the form that is sent to the
                        // server.
                        result = EnumerationHelper.ServerValue(Enumeration, value);
                        break;
                    case TypeCode.Guid:
                        result = ObjectConverter.ToGuid(value);
                        break;
                    case TypeCode.Int16:
                        result = ObjectConverter.ToShort(value);
                        break;
                    case TypeCode.Int32:
                        result = ObjectConverter.ToInt(value);
                        break;
                    case TypeCode.Int64:
                        result = ObjectConverter.ToLong(value);
                        break;
                    case TypeCode.String:
                        {
                            result = ObjectConverter.ToString(value);
                            break;
                        }

                    default:
                        throw new ArgumentOutOfRangeException(nameof(value));
                }
            }
            return result;
        }

        /// <summary>
        /// Null and non-null values use different format strings, and a non-null value is rendered
        /// through ToPrettyString.
        /// </summary>
        public override string ToString()
        {
            return m_value == null ?
                string.Format(CultureInfo.CurrentCulture, Strings.ParameterNullFormat, Name) :
                string.Format(CultureInfo.CurrentCulture, Strings.ParameterValueFormat, Name, ObjectConverter.ToPrettyString(m_value));
        }

        private object m_value;
    }
}
