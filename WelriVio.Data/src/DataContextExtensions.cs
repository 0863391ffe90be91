/*
 * Adds submit shortcuts and an XML round trip for a data context. SubmitChanges and
 * SubmitChangesLocally call the context's SubmitChanges with and without recording transitions,
 * and do nothing for a null context. ExportData writes every row of each base table as an element
 * under dataexport/data. ImportData reads that layout back, builds rows and queues them with
 * InsertOnSubmit, so they reach the database only at the next submit.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Xml;
using WelriVio.Database;
using WelriVio.Utility;

namespace WelriVio.Data
{
    public static class DataContextExtensions
    {
        const string DataExportName = "dataexport";
        const string DataName = "data";

        public static void SubmitChanges(this DataContextBase context)
        {
            // A null context is ignored rather than rejected, unlike in ExportData and ImportData.
            if (context != null)
            {
                context.SubmitChanges(true);
            }
        }

        /// <summary>
        /// Submits the changes without recording them for the server.
        /// </summary>
        public static void SubmitChangesLocally(this DataContextBase context)
        {
            if (context != null)
            {
                context.SubmitChanges(false);
            }
        }

        public static void ExportData(this DataContextBase context, XmlWriter writer)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Layout is dataexport, then data, then one element per row named after its table,
            // with one child per column.
            writer.WriteStartElement(DataExportName);
            writer.WriteStartElement(DataName);
            foreach (IMetaTable table in context.Model.GetTables())
            {
                if (table.TableImplementation == TableImplementation.BaseTable)
                {
                    // Rows come in the table's SortedRows order.
                    foreach (var row in context.GetTableImpl(table).SortedRows)
                    {
                        // '$' is not allowed in an XML name, so 'fnd$' in table names becomes
                        // 'fnd__'; ImportData maps it back. For example, table fnd$Log is written
                        // as element fnd__Log.
                        string tableName = table.TableName.Replace("fnd$", "fnd__");
                        writer.WriteStartElement(tableName);

                        foreach (IMetaDataMember member in table.DataMembers)
                        {
                            // Auto-increment columns are not exported, and null values produce no
                            // element, so those columns keep the values CreateRow gave when the
                            // data is imported.
                            if (!member.AutoIncrement)
                            {
                                object value = member.GetValue(row);
                                if (value != null)
                                {
                                    writer.WriteStartElement(member.ColumnName);
                                    // Enums are written by name, which ImportData parses back
                                    // case-insensitively.
                                    if (value.GetType().GetTypeInfo().IsEnum)
                                    {
                                        writer.WriteValue(value.ToString());
                                    }
                                    else if (value is string)
                                    {
                                        string str = (string)value;
                                        // Characters that XML cannot hold are stripped, so a
                                        // string containing them imports without those characters.
                                        str = XmlHelper.Instance.RemoveInvalidChars(str);
                                        writer.WriteString(str);
                                    }
                                    else
                                    {
                                        writer.WriteValue(value);
                                    }
                                    writer.WriteEndElement();
                                }
                            }
                        }
                        writer.WriteEndElement();
                    }
                }
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        public static void ImportData(this DataContextBase context, XmlReader reader)
        {
            // Accepts every row type.
            Predicate<Type> tableFilter = x => true;
            ImportData(context, reader, tableFilter);
        }

        public static void ImportData(this DataContextBase context, XmlReader reader, Predicate<Type> tableFilter)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (tableFilter == null)
            {
                throw new ArgumentNullException("tableFilter");
            }

            reader.MoveToContent();
            // A document whose root is not dataexport is ignored without error.
            if (reader.NodeType != XmlNodeType.Element || reader.Name != DataExportName)
            {
                return;
            }

            while (reader.Read())
            {
                // Nodes before the data element are skipped.
                if (reader.NodeType != XmlNodeType.Element || reader.Name != DataName)
                    continue;
                
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element)
                        continue;

                    // Reverses the export's name mapping.
                    string tableName = reader.Name.Replace("fnd__", "fnd$");

                    IMetaTable metaTable = context.Model.GetTable(tableName);
                    // Unknown tables, tables that are not base tables, and row types the filter
                    // rejects get no row.
                    if (metaTable == null)
                    {
                        continue;
                    }

                    if (metaTable.TableImplementation != TableImplementation.BaseTable)
                        continue;

                    if (!tableFilter(metaTable.RowType))
                        continue;

                    object row = metaTable.CreateRow();
                    // An empty element such as <t/> has no columns, so the row is inserted with
                    // its CreateRow defaults.
                    bool read = !reader.IsEmptyElement && reader.Read();
                    while (read)
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            string columnName = reader.Name;
                            IMetaDataMember member = metaTable.DataMembers.FirstOrDefault(x => x.ColumnName == columnName);
                            if (member != null)
                            {
                                // Nullable column types are unwrapped so that ReadElementContentAs
                                // receives the underlying type.
                                Type type = TypeHelper.GetNonNullableType(member.ColumnType);
                                if (type.GetTypeInfo().IsEnum)
                                {
                                    string str = reader.ReadElementContentAsString();
                                    object value = Enum.Parse(type, str, true);
                                    member.SetValue(row, value);
                                }
                                else
                                {
                                    // ReadElementContentAs and Skip both move past the current
                                    // element, so the loop does not call Read in those branches.
                                    object value = reader.ReadElementContentAs(type, null);
                                    member.SetValue(row, value);
                                }
                            }
                            else
                            {
                                reader.Skip();
                            }
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            // The row element's end tag ends its column loop.
                            break;
                        }
                        else
                        {
                            read = reader.Read();
                        }
                    }
                    // The row is only queued here; a later SubmitChanges writes it.
                    context.GetTableImpl(metaTable).InsertOnSubmit(row);
                }
            }
        }
    }
}
