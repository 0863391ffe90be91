/*
 * Holds the current value of one named procedure variable and enforces its declared type on
 * assignment. TrySetValue converts incoming values through ExecutionUtils.TryConvert. The
 * structure methods read and write a single attribute of a row value, using table metadata from
 * IMetadata.
 */
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using System;

namespace WelriVio.AppData.Execution
{
    public sealed class VariableStorage
    {
        readonly IMetadata _metadata;

        public string VariableName { get; }
        public Metadata.Cpi.CpiDataType? DataType { get; }
        public string SubType { get; }
        public bool IsCollection { get; }
        public object Value { get; private set; }

        public VariableStorage(IMetadata metadata, string variableName, CpiTypeInfo typeInfo)
        {
            if (metadata is null) throw new ArgumentNullException(nameof(metadata));
            if (variableName is null) throw new ArgumentNullException(nameof(variableName));

            // Without typeInfo, DataType stays null and the variable accepts any value without
            // conversion.
            if (typeInfo != null)
            {
                DataType = typeInfo.DataType;
                SubType = typeInfo.SubType;
                IsCollection = typeInfo.IsCollection;
            }
            _metadata = metadata;
            VariableName = variableName;
        }

        public bool TrySetValue(object value)
        {
            // Empty strings become null before conversion, so assigning "" stores null.
            if (Equals(value, string.Empty))
            {
                value = null;
            }

            if (DataType.HasValue)
            {
                // When conversion fails, Value keeps its previous content.
                if (!ExecutionUtils.TryConvert(value, DataType.Value, SubType, IsCollection, out value))
                {
                    return false;
                }
            }
            Value = value;
            return true;
        }

        public bool TrySetStructureValue(string attribute, object value)
        {
            if (attribute == null) throw new ArgumentNullException(nameof(attribute));

            // Attribute access works only while Value is a RemoteRow; any other value, including
            // null, returns false.
            if (!(Value is RemoteRow row))
            {
                return false;
            }

            // An unknown table or attribute name yields null metadata and a false result, leaving
            // the row unchanged.
            var propMeta = _metadata.MetaModel.GetTable(row.TableName)?.FindMemberByPropertyName(attribute);

            if (propMeta != null)
            {
                if (Equals(value, string.Empty))
                {
                    value = null;
                }

                // The row held in Value is modified in place, and the value is converted by the
                // member's metadata, not by the variable's DataType.
                row.SetMemberValue(propMeta, propMeta.ConvertValue(value));
                return true;
            }

            return false;
        }

        public bool TryGetStructureValue(string attribute, out object value)
        {
            // Set to null first so that value is defined on every false return.
            value = null;

            if (attribute == null) throw new ArgumentNullException(nameof(attribute));

            if (!(Value is RemoteRow row))
            {
                return false;
            }

            var propMeta = _metadata.MetaModel.GetTable(row.TableName)?.FindMemberByPropertyName(attribute);

            if (propMeta != null)
            {
                value = row.GetMemberValue(propMeta);
                return true;
            }

            return false;
        }
    }
}
