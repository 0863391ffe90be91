/*
 * Maps server JSON to local rows and back through the meta model. Incoming data goes through
 * ExtractTableData or ApplyJObjectToRow, which resolve each JSON name with FindMember and convert
 * each value with DeserializeValue. ApplyJObjectToRow then lets the client keys mapper swap server
 * keys for the device's own. Outgoing rows and parameters are built as JObjects, and
 * JObjectToString writes them compactly with dates in DateTimeFormat. ParseToken reads the answers
 * of server calls, recursing into arrays and turning records into rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WelriVio.AppData.KeyMapping;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility;

namespace WelriVio.AppData.Messages
{
    /// <summary>
    /// Converts between the server's JSON and local rows. Rows travel with their column names as
    /// keys, timestamps as "yyyy-MM-dd-HH.mm.ss" and enumerations by their server values; tables
    /// go under the server's PascalCase entity names.
    /// </summary>
    public static class MessageUtils
    {
        /// <summary>
        /// DeserializeValue parses incoming timestamps with this format and JObjectToString writes
        /// dates with it, so both directions agree; the text has no offset, so it is read as local
        /// time.
        /// </summary>
        public const string DateTimeFormat = "yyyy-MM-dd-HH.mm.ss";

        public static string ServerTableNameToClientTableName(string serverTableName) => RemoteNaming.ToTableName(serverTableName);

        public static string ClientTableNameToServerTableName(string clientTableName) => RemoteNaming.ToServerEntityName(clientTableName);

        /// <summary>
        /// Returns null for a null object, otherwise the JSON on one line, written with the
        /// invariant culture.
        /// </summary>
        public static string JObjectToString(JObject json)
        {
            if (json == null)
                return null;

            using (var sw = new StringWriter(CultureInfo.InvariantCulture))
            using (var writer = new JsonTextWriter(sw) { Formatting = Formatting.None, DateFormatString = DateTimeFormat })
            {
                json.WriteTo(writer);
                writer.Flush();
                return sw.ToString();
            }
        }

        /// <summary>
        /// Reads {"table": {row} | [{row}, ...], ...}. Unknown tables and columns are logged and
        /// skipped; null when no row was read.
        /// </summary>
        public static IEnumerable<MessageTableData> ExtractTableData(IMetaModel metaModel, JObject json, ILogger logger)
        {
            var result = new List<MessageTableData>();
            foreach (var property in json.Properties())
            {
                // The property name is first turned into a local table name; if no table has that
                // name, the server name itself is looked up.
                var table = metaModel.GetTable(ServerTableNameToClientTableName(property.Name)) ?? metaModel.GetTableFromServerName(property.Name);
                if (table == null)
                {
                    logger?.Warning("Failed to find local table {0}", property.Name);
                    continue;
                }

                // A single object becomes a one-row sequence and non-object array items are
                // dropped. Any other value becomes null and is filtered out, so it yields no row.
                var rows = property.Value is JArray array ? array.OfType<JObject>() : new[] { property.Value as JObject };
                foreach (var row in rows.Where(x => x != null))
                {
                    // TableName keeps the server's property name as sent, not the name of the
                    // local table found above.
                    result.Add(new MessageTableData
                    {
                        TableName = property.Name,
                        RowData = new MessageRowData { ColumnData = ExtractColumnData(table, row, logger) }
                    });
                }
            }

            // Callers get null, not an empty list, when the JSON held no known table or no
            // readable row.
            return result.Count == 0 ? null : result;
        }

        /// <summary>
        /// Keys are local column names; if two JSON names resolve to the same member, the later
        /// value replaces the earlier one.
        /// </summary>
        private static IReadOnlyDictionary<string, object> ExtractColumnData(IMetaTable table, JObject row, ILogger logger)
        {
            var data = new Dictionary<string, object>();
            foreach (var column in row.Properties())
            {
                var member = FindMember(table, column.Name);
                if (member == null)
                {
                    logger?.Warning("Failed to find data member in local table: {0}.{1}", table.TableName, column.Name);
                    continue;
                }

                data[member.ColumnName] = DeserializeValue(member, column.Value);
            }

            return data;
        }

        /// <summary>
        /// Tries the name as a column name, then its converted column form, then as a property
        /// name; the first hit wins.
        /// </summary>
        private static IMetaDataMember FindMember(IMetaTable table, string name)
            => table.FindMemberByColumnName(name) ?? table.FindMemberByColumnName(RemoteNaming.ToColumnName(name)) ?? table.FindMemberByPropertyName(name);

        private static object DeserializeValue(IMetaDataMember member, JToken value)
        {
            // JSON null, undefined and the empty string all read as null, so an empty string never
            // reaches a column.
            if (value.Type == JTokenType.Null || value.Type == JTokenType.Undefined || (value.Type == JTokenType.String && (string)value == string.Empty))
                return null;

            if (member.Enumeration != null)
            {
                // With a mapped enum type the server string becomes its local value; otherwise the
                // raw string is stored.
                return member.Enumeration.EnumType != null
                    ? member.Enumeration.LocalValue((string)value)
                    : (string)value;
            }

            var columnType = Nullable.GetUnderlyingType(member.ColumnType) ?? member.ColumnType;
            // Only strings in DateTimeFormat are parsed here, and nullable types are unwrapped
            // first so DateTime? columns get this parse too; other date text falls through to
            // ToObject.
            if (columnType == typeof(DateTime) && value.Type == JTokenType.String
                && DateTime.TryParseExact((string)value, DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var parsed))
            {
                return parsed;
            }

            return value.ToObject(member.ColumnType);
        }

        private static JToken SerializeValue(IMetaDataMember member, object value)
        {
            if (value == null)
                return JValue.CreateNull();

            // Enumeration values go out as their server value; a string is taken to be that value
            // already and is sent as is.
            if (member.Enumeration != null && !(value is string))
                return new JValue(member.Enumeration.ServerValue(value));

            // Dates stay DateTime tokens here; the format is applied only when JObjectToString
            // writes them.
            return JToken.FromObject(value);
        }

        public static object JObjectToRow(IMetaTable table, IClientKeysMapper clientKeysMapper, JObject json)
        {
            // The table's row type must derive from RemoteRow, otherwise this cast throws
            // InvalidCastException.
            var row = (RemoteRow)table.CreateRow();
            ApplyJObjectToRow(table, clientKeysMapper, json, row);
            return row;
        }

        /// <summary>
        /// Writes every known column of the JSON into the row and maps server keys to the client
        /// keys the device already holds.
        /// </summary>
        public static void ApplyJObjectToRow(IMetaTable table, IClientKeysMapper clientKeysMapper, JObject json, RemoteRow row)
        {
            foreach (var property in json.Properties())
            {
                // The entity tag is stored on the row, not as a column.
                if (property.Name == "@odata.etag")
                {
                    row.ETag = (string)property.Value;
                    continue;
                }

                var member = FindMember(table, property.Name);
                // Unlike ExtractColumnData, this skips unknown names without a warning.
                if (member != null)
                    row.SetMemberValue(member, DeserializeValue(member, property.Value));
            }

            // Runs after all columns are set, so the mapper sees the server's keys; with a null
            // mapper they stay as received.
            clientKeysMapper?.MapServerToClientKeys(row);
        }

        /// <summary>
        /// Members pass when the filter accepts them, or when includeKeys is set and they are part
        /// of the server key; without a filter every member passes. The local row id is never
        /// sent.
        /// </summary>
        public static JObject RowToJObject(IMetaTable table, RemoteRow row, bool includeKeys, Func<IMetaDataMember, bool> filter = null)
        {
            var json = new JObject();
            foreach (var member in table.DataMembers)
            {
                // Auto-increment members are never sent, whatever the filter or includeKeys say.
                if (member.AutoIncrement)
                    continue;
                // For example, with a filter that rejects every member and includeKeys set, only
                // the ServerPrimaryKey members are written.
                if (filter != null && !filter(member) && !(includeKeys && member.ServerPrimaryKey))
                    continue;

                // JSON names come from the property name, not the column name, so they need not
                // match the column names stored locally.
                json[RemoteNaming.ToServerAttributeName(member.PropertyName)] = SerializeValue(member, row.GetMemberValue(member));
            }

            return json;
        }

        public static JObject ParametersToJObject(IReadOnlyDictionary<string, object> parameters, bool keepNulls = false)
        {
            var json = new JObject();
            AddParametersToJObject(parameters, json, keepNulls);
            return json;
        }

        /// <summary>
        /// Parameters keep their names; a null value is left out unless keepNulls is set.
        /// </summary>
        public static void AddParametersToJObject(IReadOnlyDictionary<string, object> parameters, JObject json, bool keepNulls = false)
        {
            // A null dictionary adds nothing; a key already in json is overwritten by the
            // parameter of the same name.
            if (parameters == null)
                return;

            foreach (var parameter in parameters)
            {
                if (parameter.Value == null)
                {
                    if (keepNulls)
                        json[parameter.Key] = JValue.CreateNull();
                    continue;
                }

                json[parameter.Key] = JToken.FromObject(parameter.Value);
            }
        }

        /// <summary>
        /// Reads a call's answer. An object with "value" is read as that value; records of the
        /// return type become rows of its table, arrays become lists, and other values are
        /// converted to the return type.
        /// </summary>
        public static object ParseToken(IMetadata metadata, IClientKeysMapper clientKeysMapper, CpiTypeInfo returnType, JToken token)
        {
            var isRecord = returnType != null && (returnType.DataType == CpiDataType.Entity || returnType.DataType == CpiDataType.Structure);
            // A {"value": ...} wrapper is unwrapped unless a single record is expected, so an
            // entity with its own value property keeps all its fields.
            if (token is JObject wrapper && !(isRecord && !returnType.IsCollection) && wrapper.TryGetValue("value", out var inner))
                token = inner;

            switch (token)
            {
                case null:
                    return null;
                case JArray array:
                    // Items get the data type and sub type but not IsCollection. An item of a
                    // record collection is therefore read as a single record and is not unwrapped
                    // again.
                    var itemType = returnType == null ? null : new CpiTypeInfo { DataType = returnType.DataType, SubType = returnType.SubType };
                    return array.Select(x => ParseToken(metadata, clientKeysMapper, itemType, x)).ToList();
                case JObject obj:
                    // Without metadata, or without a table for the sub type, the raw JObject is
                    // returned instead of a row.
                    var table = isRecord ? metadata?.GetTableForEntityName(returnType.SubType) : null;
                    return table != null ? JObjectToRow(table, clientKeysMapper, obj) : obj;
                case JValue value:
                    if (value.Type == JTokenType.Null)
                        return null;
                    // With no declared type the JSON primitive is returned unconverted.
                    if (returnType == null)
                        return value.Value;
                    // A value that cannot be converted to the declared type throws FormatException
                    // rather than returning null.
                    if (!MetadataExtensions.TryConvertToType(returnType.DataType, value.Value, out var converted))
                        throw new FormatException($"'{value}' is not a {returnType}");
                    return converted;
                default:
                    return token;
            }
        }
    }
}
