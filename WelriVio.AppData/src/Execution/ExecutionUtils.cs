/*
 * Copies parameter dictionaries and their values, renders values as short preview text, and
 * converts raw inputs to a declared data type. The CloneParameters overloads chain together: the
 * widest one adds a "Record" entry, the next one adds "Result" when the procedure declares that
 * parameter, and the base one copies each entry through CloneValue. TryConvert is also called by
 * MarbleList and VariableStorage whenever they accept a value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility;

namespace WelriVio.AppData.Execution
{
    internal static class ExecutionUtils
    {
        public static Dictionary<string, object> CloneParameters(IMetadata metadata, IReadOnlyDictionary<string, object> parameters, CpiProc proc, RemoteRow boundRecord, object resultVar)
        {
            var dic = CloneParameters(metadata, parameters, proc, resultVar);
            // "Record" is written after the parameters are copied, so it replaces any caller entry
            // with that key.
            dic["Record"] = CloneRow(metadata, boundRecord);
            return dic;
        }

        public static Dictionary<string, object> CloneParameters(IMetadata metadata, IReadOnlyDictionary<string, object> parameters, CpiProc proc, object resultVar)
        {
            var dic = CloneParameters(metadata, parameters);

            // "Result" is added only when the procedure declares a parameter named exactly
            // "Result" (a case-sensitive comparison). Otherwise resultVar is ignored and any
            // caller-supplied "Result" entry stays.
            if (proc.Parameters != null && proc.Parameters.Any(x => x.Name == "Result"))
            {
                dic["Result"] = CloneValue(metadata, resultVar);
            }

            return dic;
        }

        public static Dictionary<string, object> CloneParameters(IMetadata metadata, IReadOnlyDictionary<string, object> parameters)
        {
            var dic = new Dictionary<string, object>();

            if (parameters != null)
            {
                foreach (var par in parameters)
                {
                    // Keys are copied as given; a null dictionary yields an empty one.
                    dic[par.Key] = CloneValue(metadata, par.Value);
                }
            }
            return dic;
        }

        public static object CloneValue(IMetadata metadata, object value)
        {
            if (value != null)
            {
                // Rows and lists get new container objects, while other values such as strings and
                // boxed numbers are returned as they are. Lists are copied shallowly, so their
                // elements remain the same objects.
                if (value is RemoteRow row)
                {
                    return CloneRow(metadata, row);
                }

                // This check must come before the IList<object> check because MarbleList is a
                // List<object>; otherwise it would become a plain List and lose its TypeInfo.
                if (value is MarbleList lst)
                {
                    return lst.Clone();
                }

                if (value is IList<object> genericList)
                {
                    return new List<object>(genericList);
                }
            }

            return value;
        }

        public static RemoteRow CloneRow(IMetadata metadata, RemoteRow row)
        {
            // The entity set name, ETag, array source and primary-key string are captured up front
            // and written onto whichever row is returned.
            var entitySetName = row.EntitySetName;
            var etag = row.ETag;
            var arraySource = row.ArraySourceName;
            var primaryKeyString = row.PrimaryKeyString;

            if (row != null)
            {
                var meta = metadata.MetaModel.GetTable(row.TableName);
                if (meta != null)
                {
                    var newRow = (RemoteRow)meta.CloneRow(row);
                    newRow.EntitySetName = entitySetName;
                    newRow.ETag = etag;
                    newRow.ArraySourceName = arraySource;
                    newRow.PrimaryKeyString = primaryKeyString;

                    return newRow;
                }
            }

            // When no table metadata matches row.TableName, the original row itself is returned
            // rather than a copy, and these assignments write back values it already held.
            row.EntitySetName = entitySetName;
            row.ETag = etag;
            row.ArraySourceName = arraySource;
            row.PrimaryKeyString = primaryKeyString;

            return row;
        }

        public static string ValueToPreviewString(object value)
        {
            if (value == null)
            {
                return "null";
            }

            // Rows show only their entity name as Record<...>, and lists show only their type or
            // "List", never their contents.
            if (value is RemoteRow row)
            {
                var entityName = RemoteNaming.ToEntityName(row.TableName);
                return $"Record<{entityName}>";
            }

            if (value is MarbleList lst)
            {
                if (lst.TypeInfo != null)
                {
                    return lst.TypeInfo.ToString();
                }

                return "List";
            }

            if (value is IList<object>)
            {
                return "List";
            }

            var str = ObjectConverter.ToString(value);
            // Text longer than 100 characters is cut to its first 97 characters plus "...",
            // exactly 100 in total. Because strings are quoted afterwards, a string preview can
            // reach 102 characters.
            if (str != null && str.Length > 100)
            {
                str = str.Substring(0, 97) + "...";
            }

            if (value is string)
            {
                str = "'" + str + "'";
            }

            return str;
        }

        public static bool TryConvert(object input, CpiDataType dataType, string subType, bool isCollection, out object output)
        {
            // Output starts as the input, so a null input succeeds with a null output, and the
            // array path below returns the original row unchanged.
            output = input;
            if (input == null)
            {
                return true;
            }

            if (isCollection)
            {
                // An existing MarbleList is accepted only when its data type and subtype match
                // exactly. It is not converted, and output stays the same list instance.
                if (input is MarbleList marbleList)
                {
                    return (marbleList.TypeInfo.DataType == dataType && marbleList.TypeInfo.SubType == subType);
                }

                // Any other list is rebuilt element by element into a new MarbleList. The first
                // element that fails conversion makes the whole call return false, and output is
                // left as the input.
                if (input is IList list)
                {
                    var newList = new MarbleList(new CpiTypeInfo
                    {
                        DataType = dataType,
                        SubType = subType,
                        IsCollection = true
                    });

                    foreach (var val in list)
                    {
                        if (!newList.TryConvertAndAdd(val))
                        {
                            return false;
                        }
                    }

                    output = newList;
                    return true;
                }

                // A collection type given a non-list input fails.
                return false;
            }

            if (dataType == CpiDataType.Array || dataType == CpiDataType.Array_Detail)
            {
                if (!(input is RemoteRow row))
                {
                    return false;
                }

                // Array types accept only a RemoteRow. With a subtype, the row's table name must
                // equal the table name derived from that subtype; without a subtype, any row
                // passes.
                if (!string.IsNullOrEmpty(subType))
                {
                    string inputTable = RemoteNaming.ToTableName(subType);
                    if (inputTable != row.TableName)
                    {
                        return false;
                    }
                }
            }
            else if (!MetadataExtensions.TryConvertToType(dataType, input, out output))
            {
                // For every other data type, output becomes the value produced by
                // TryConvertToType, and a failed conversion returns false.
                return false;
            }

            return true;
        }
    }
}
