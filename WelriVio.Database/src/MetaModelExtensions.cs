/*
 * Extensions on the meta model that resolve a table from a row type, a property or field, or a
 * server table name, and log one report of tables, columns and enum values that lack display
 * names. The GetEntity overloads throw when no table matches, while the server-name lookup returns
 * null. The report is built as two text sections that are logged together as a single warning.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using WelriVio.Utility;

namespace WelriVio.Database
{
    public static class MetaModelExtensions
    {
        public static IMetaTable GetEntity(this IMetaModel model, Type rowType)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (rowType == null)
            {
                throw new ArgumentNullException(nameof(rowType));
            }

            // A missing table is turned into an exception below, so callers can use the result
            // without a null check.
            var answer = model.GetTable(rowType);

            if (answer == null)
            {
                throw new InvalidOperationException(rowType.FullName + " is an invalid meta table");
            }

            return answer;
        }

        public static IMetaTable GetEntity(this IMetaModel model, MemberInfo contextMember)
        {
            if (contextMember == null)
            {
                throw new ArgumentNullException(nameof(contextMember));
            }

            // The member's declared type goes through TypeHelper.GetElementType before the table
            // lookup.
            return GetEntity(model, TypeHelper.GetElementType(contextMember.GetMemberType()));
        }

        /// <summary>
        /// The type a property or field holds.
        /// </summary>
        private static Type GetMemberType(this MemberInfo member)
        {
            var property = member as PropertyInfo;
            var field = member as FieldInfo;
            // Any other kind of MemberInfo, such as a method, yields null.
            return property != null ? property.PropertyType : field != null ? field.FieldType : null;
        }

        /// <summary>
        /// The server names a table as the client does, e.g. mobile_work_order, but not always in
        /// the same case; null when the model has no such table.
        /// </summary>
        public static IMetaTable GetTableFromServerName(this IMetaModel model, string serverName)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (string.IsNullOrEmpty(serverName))
            {
                return null;
            }

            // A null name list from the model also leads to null. On a match, the table is fetched
            // by the model's own spelling of the name, not by the server's.
            var tableName = model.GetTableNames()?.FirstOrDefault(x => string.Equals(x, serverName, StringComparison.OrdinalIgnoreCase));
            return tableName == null ? null : model.GetTable(tableName);
        }

        public static void WriteOutUntranslatedObjects(this IMetaModel model, ILogger logger)
        {
            // Does nothing when either the logger or the model is null.
            if (logger != null && model != null)
            {
                string tableResults = "\r\n\r\n------- Missing Table/Column translations --------\r\n\r\n";
                string enumResults = "------- Missing Enum translations --------\r\n\r\n";
                // These property names are never reported as missing column translations.
                string[] columnsToIgnore = { "RowId", "HandlerMethod", "ObjId", "ObjVersion" };
                // Each enumeration is listed at most once, even when several members share it.
                // Only enumerations that were reported are recorded here, so fully translated ones
                // are checked again for each member that uses them.
                var enumsVisited = new System.Collections.Generic.List<string>();

                // Tables whose classification has the System flag are left out of the report.
                var validTables = model.GetTables().Where(x => !x.Classification.HasFlag(MetaTableClass.System));
                foreach (var table in validTables)
                {
                    string tableName = table.RowType.Name.RemoveSuffix("Row");
                    if (string.IsNullOrEmpty(table.DisplayName))
                    {
                        tableResults += string.Format(CultureInfo.InvariantCulture, "{0}\r\n", tableName);
                    }

                    var validMembers = table.DataMembers.Where(x => !columnsToIgnore.Contains(x.PropertyName));
                    foreach (var member in validMembers)
                    {
                        if (string.IsNullOrEmpty(member.DisplayName))
                        {
                            // A column entry is written as table name, underscore, property name.
                            tableResults += string.Format(CultureInfo.InvariantCulture, "{0}_{1}\r\n", tableName, member.PropertyName);
                        }

                        if (member.Enumeration != null && !enumsVisited.Contains(member.Enumeration.Name))
                        {
                            if (member.Enumeration.Values.Any(x => string.IsNullOrEmpty(x.DisplayName)))
                            {
                                enumsVisited.Add(member.Enumeration.Name);
                                enumResults += string.Format(CultureInfo.InvariantCulture, "{0}:\r\n", member.Enumeration.Name);

                                var values = member.Enumeration.Values.Where(x => string.IsNullOrEmpty(x.DisplayName));
                                foreach (var value in values)
                                {
                                    // Each untranslated value is listed under its enumeration,
                                    // indented, by its LocalValue.
                                    enumResults += string.Format(CultureInfo.InvariantCulture, "   {0}\r\n", value.LocalValue);
                                }
                            }
                        }
                    }
                }

                tableResults += "--------------------------------------------------\r\n\r\n";
                enumResults += "--------------------------------------------------\r\n\r\n";

                logger.Warning(tableResults + enumResults);
            }
        }
    }
}
