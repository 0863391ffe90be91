/*
 * Extensions on meta tables that choose key columns, create and clone row instances directly or as
 * an expression tree, compare two rows member by member, expand the transaction-group template,
 * and find members by reflection member, column name or property name. Every row read and write
 * goes through the member GetValue and SetValue extensions, so the same access-path order applies
 * throughout. CloneRow combines CreateRow with each member's CloneValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using WelriVio.Utility;

namespace WelriVio.Database
{
    public static class MetaTableExtensions
    {
        public static IMetaIndex FirstUniqueIndex(this IMetaTable table)
        {
            if (table == null || table.Indexes == null)
            {
                return null;
            }

            // The first index flagged Unique, in the order Indexes yields them.
            return table.Indexes.Where(x => x.Unique).FirstOrDefault();
        }

        public static IEnumerable<IMetaDataMember> Key(this IMetaTable table, KeyChoice key)
        {
            // AutoIncrementKey gives a one-element array holding the table's auto-increment
            // member.
            if (key == KeyChoice.AutoIncrementKey)
            {
                return new[] { table.AutoIncrement() };
            }

            // For other choices, a table with an auto-increment member is keyed by its first
            // unique index when it has one. For example, an auto-increment Id with a unique index
            // on Code yields the Code columns. Without such a member or index, the primary key is
            // used.
            if (table.AutoIncrement() != null)
            {
                IMetaIndex uniqueIndex = table.FirstUniqueIndex();
                if (uniqueIndex != null)
                {
                    return uniqueIndex.Columns;
                }
            }

            return table.PrimaryKey;
        }

        public static IEnumerable<IMetaDataMember> FirstUniqueIndexColumns(this IMetaTable table)
        {
            IMetaIndex uniqueIndex = table.FirstUniqueIndex();
            // Null when the table is null or has no unique index.
            if (uniqueIndex == null) { return null; }
            return uniqueIndex.Columns;
        }

        public static ISystemData GetSystemData(this IMetaTable table)
        {
            // Null if the table, its model or the model's source is missing.
            return (table == null || table.Model == null || table.Model.Source == null ? null : table.Model.Source.SystemData);
        }

        public static IEnumerable<Type> GetRowTypes(this IMetaTable table, MetaTableClass classification)
        {
            // The table is used only to reach its model. The result holds the row types of every
            // table in that model whose classification IsSet the given class.
            return (table == null || table.Model == null ? null : table.Model.GetTables().Where(x => x.Classification.IsSet(classification)).Select(x => x.RowType));
        }

        /// <summary>
        /// Creates an instance of the row type. If the row type has no parameterless constructor, the table name is passed to its constructor.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <returns>The new instance.</returns>
        public static object CreateRow(this IMetaTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            // If every instance constructor takes parameters, the table name is passed as the
            // single argument. Otherwise the parameterless constructor is used.
            if (table.RowType.GetTypeInfo().DeclaredConstructors.Where(x => !x.IsStatic).All(x => x.GetParameters().Length > 0))
            {
                return Activator.CreateInstance(table.RowType, table.TableName);
            }

            return Activator.CreateInstance(table.RowType);
        }

        /// <summary>
        /// Builds a NewExpression for the Row type.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <returns>The new expression.</returns>
        public static NewExpression CreateRowExpression(this IMetaTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            var ctors = table.RowType.GetTypeInfo().DeclaredConstructors.Where(x => !x.IsStatic);

            if (ctors.All(x => x.GetParameters().Length > 0))
            {
                // Same constructor rule as CreateRow, in expression form. Here a constructor
                // taking exactly one string parameter is required, and First throws when there is
                // none.
                return Expression.New(ctors.First(x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType == typeof(string)), Expression.Constant(table.TableName));
            }
            else
            {
                return Expression.New(table.RowType);
            }
        }

        public static object CloneRow(this IMetaTable table, object row)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            if (row == null)
            {
                // A null row gives null rather than an exception, unlike a null table.
                return null;
            }

            var answer = table.CreateRow();
            foreach (IMetaDataMember member in table.DataMembers)
            {
                // Each value goes through CloneValue, so byte-array columns are copied and not
                // shared with the source row.
                member.SetValue(answer, member.CloneValue(row));
            }

            return answer;
        }

        public static string GetTransactionGroup(this IMetaTable table, object row)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            if (row == null || table.TransactionGroup == null)
            {
                return null;
            }

            // Placeholders in the template are resolved by property name against this row's member
            // values, converted to strings. A name with no matching member passes null to
            // ObjectConverter.ToString.
            return table.TransactionGroup.ReplaceParams(propertyName =>
                ObjectConverter.ToString(table.FindMemberByPropertyName(propertyName)?.GetValue(row)));
        }

        public static bool IsModified(this IMetaTable table, object instance, object original)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }

            if (original == null)
            {
                throw new ArgumentNullException(nameof(original));
            }

            foreach (var member in table.DataMembers)
            {
                // Values are compared with object.Equals, and the loop stops at the first member
                // that differs.
                if (!object.Equals(member.GetValue(instance), member.GetValue(original)))
                {
                    return true;
                }
            }

            return false;
        }

        public static IMetaDataMember GetMember(this IMetaTable table, MemberInfo info)
        {
            if (table == null || info == null)
            {
                return null;
            }

            // Matches the member whose Property or Storage is the given reflection member,
            // comparing as MemberInfo.
            return table.DataMembers.FirstOrDefault(x => (MemberInfo)x.Property == (MemberInfo)info || (MemberInfo)x.Storage == (MemberInfo)info);
        }

        public static IMetaDataMember AutoIncrement(this IMetaTable table)
        {
            // Null for a null table or when no member is flagged AutoIncrement. The first flagged
            // member wins.
            return (table == null ? null : table.DataMembers.FirstOrDefault(x => x.AutoIncrement));
        }

        public static IEnumerable<ModifiedMemberInfo> GetModifications(this IMetaTable table, object row, object originalRow)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            if (row == null)
            {
                throw new ArgumentNullException(nameof(row));
            }

            if (originalRow == null)
            {
                throw new ArgumentNullException(nameof(originalRow));
            }

            var changes = new List<ModifiedMemberInfo>();
            foreach (var member in table.DataMembers)
            {
                var currentValue = member.GetValue(row);
                var originalValue = member.GetValue(originalRow);
                if (!object.Equals(currentValue, originalValue))
                {
                    // The change record keeps the original value, and entries follow DataMembers
                    // order. An empty result means the same as IsModified returning false.
                    changes.Add(new ModifiedMemberInfo(member, originalValue));
                }
            }

            return changes.AsEnumerable();
        }

        public static IMetaDataMember FindMemberByColumnName(this IMetaTable table, string columnName)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            if (columnName == null)
            {
                throw new ArgumentNullException(nameof(columnName));
            }

            // Exact, case-sensitive match, unlike the case-insensitive GetMemberForProperty.
            return table.DataMembers.FirstOrDefault(x => x.ColumnName == columnName);
        }

        public static IMetaDataMember FindMemberByPropertyName(this IMetaTable table, string propertyName)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            if (propertyName == null)
            {
                throw new ArgumentNullException(nameof(propertyName));
            }

            // Case-sensitive as well. GetTransactionGroup relies on this for its placeholder
            // names.
            return table.DataMembers.FirstOrDefault(x => x.PropertyName == propertyName);
        }
    }
}
