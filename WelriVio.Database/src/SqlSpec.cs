/*
 * Builds the statement specs that SqlBuilder turns into text. Each factory returns a private spec
 * type that only stores its arguments. Its WriteSql ignores the mode and hands the spec to the
 * builder's matching Write method, so the builder and its dialect decide all of the text. The
 * insert spec can also produce an update keyed by its unique columns, and a plain insert without
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelriVio.Database
{
    /// <summary>
    /// Factories for the statement specs. Each spec writes itself through the SqlBuilder, which
    /// owns the dialect; none of them holds SQL text.
    /// </summary>
    public abstract class SqlSpec : ISqlSpec
    {
        /// <summary>
        /// Only columns and from are required. The null defaults and a false distinct are cases
        /// WriteSelect simply leaves out.
        /// </summary>
        public static ISelectSpec CreateSelect(IEnumerable<ISelectColumnSpec> columns, ITableSpec from,
            IEnumerable<IJoinSpec> joins = null, IEnumerable<IWhereElement> where = null,
            IEnumerable<IAliasedColumnSpec> groupBy = null, IOrderBy orderBy = null, bool distinct = false)
        {
            return new SelectSpec(columns, from, joins, where, groupBy, orderBy, distinct);
        }

        /// <summary>
        /// upsertUniqueColumns names the columns that find an existing row; null for a plain insert.
        /// </summary>
        public static IInsertSpec CreateInsert(string tableName, IEnumerable<IColumnUpdateSpec> columns,
            string identityColumn, IEnumerable<string> upsertUniqueColumns)
        {
            // The arguments are stored as given, and the sequences are enumerated each time the
            // builder writes the spec.
            return new InsertSpec(tableName, columns, identityColumn, upsertUniqueColumns);
        }

        public static IUpdateSpec CreateUpdate(string tableName, IEnumerable<IColumnUpdateSpec> columns,
            IEnumerable<IWhereElement> where)
        {
            // A null where gives an update of every row.
            return new UpdateSpec(tableName, columns, where);
        }

        /// <summary>
        /// A null where deletes every row; top above zero limits the delete to that many rows.
        /// </summary>
        public static IDeleteSpec CreateDelete(string tableName, IEnumerable<IWhereElement> where, int top = 0)
        {
            // Top is kept on the spec, but the base builder writes no limit for it; only a
            // dialect's HandleDeleteTop can act on it.
            return new DeleteSpec(tableName, where, top);
        }

        /// <summary>
        /// Tells which of the four statements a spec is.
        /// </summary>
        public abstract ESqlSpec Kind { get; }

        /// <summary>
        /// The four specs here do not use the mode argument.
        /// </summary>
        public abstract void WriteSql(StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode);

        private sealed class SelectSpec : SqlSpec, ISelectSpec
        {
            /// <summary>
            /// The references are stored rather than copied, so changing a caller's list before the
            /// build changes the statement.
            /// </summary>
            public SelectSpec(IEnumerable<ISelectColumnSpec> columns, ITableSpec from, IEnumerable<IJoinSpec> joins,
                IEnumerable<IWhereElement> where, IEnumerable<IAliasedColumnSpec> groupBy, IOrderBy orderBy, bool distinct)
            {
                Columns = columns;
                From = from;
                Joins = joins;
                Where = where;
                GroupBy = groupBy;
                OrderBy = orderBy;
                Distinct = distinct;
            }

            public override ESqlSpec Kind => ESqlSpec.Select;
            public bool Distinct { get; }
            public IEnumerable<ISelectColumnSpec> Columns { get; }
            public ITableSpec From { get; }
            public IEnumerable<IJoinSpec> Joins { get; }
            public IEnumerable<IWhereElement> Where { get; }
            public IEnumerable<IAliasedColumnSpec> GroupBy { get; }
            public IOrderBy OrderBy { get; }

            public override void WriteSql(StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
            {
                // A null builder writes nothing.
                builder?.WriteSelect(sb, info, this);
            }
        }

        private sealed class InsertSpec : SqlSpec, IInsertSpec
        {
            public InsertSpec(string tableName, IEnumerable<IColumnUpdateSpec> columns, string identityColumn,
                IEnumerable<string> upsertUniqueColumns)
            {
                TableName = tableName;
                Columns = columns;
                IdentityColumn = identityColumn;
                UpsertUniqueColumns = upsertUniqueColumns;
            }

            public override ESqlSpec Kind => ESqlSpec.Insert;
            public string TableName { get; }
            public string IdentityColumn { get; }
            public IEnumerable<IColumnUpdateSpec> Columns { get; }
            public IEnumerable<string> UpsertUniqueColumns { get; }

            /// <summary>
            /// The update sets every other column and finds the row by the unique columns' values;
            /// null without unique columns.
            /// </summary>
            public IUpdateSpec ToUpdate()
            {
                // Null or empty unique columns mean a plain insert, so no update is made.
                if (UpsertUniqueColumns == null || !UpsertUniqueColumns.Any())
                    return null;
                // Keys are the value-carrying columns named in the unique list, matched by exact,
                // case-sensitive name. For example, columns A, B and C with unique A give SET B, C
                // WHERE A equals A's value.
                var keys = Columns.OfType<IColumnSpecAndValue>().Where(x => UpsertUniqueColumns.Contains(x.ColumnName)).ToArray();
                // Each where element reuses its key's value index, and the elements are joined
                // with And. On a command built without Clear, the where therefore binds to the
                // same parameter as the insert's value for that column.
                return CreateUpdate(TableName, Columns.Where(x => !UpsertUniqueColumns.Contains(x.ColumnName)),
                    keys.Select(x => (IWhereElement)WhereElement.Create(EOperand.And, x, EComparisonMethod.Equals, x.Value, x.ValueIndex)));
            }

            public IInsertSpec ToInsert()
            {
                // Keeps the same columns and identity but drops the unique columns, so ToUpdate on
                // the result gives null.
                return CreateInsert(TableName, Columns, IdentityColumn, null);
            }

            public override void WriteSql(StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
            {
                builder?.WriteInsert(sb, info, this);
            }
        }

        private sealed class UpdateSpec : SqlSpec, IUpdateSpec
        {
            public UpdateSpec(string tableName, IEnumerable<IColumnUpdateSpec> columns, IEnumerable<IWhereElement> where)
            {
                TableName = tableName;
                Columns = columns;
                Where = where;
            }

            public override ESqlSpec Kind => ESqlSpec.Update;
            public string TableName { get; }
            public IEnumerable<IColumnUpdateSpec> Columns { get; }
            public IEnumerable<IWhereElement> Where { get; }

            public override void WriteSql(StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
            {
                builder?.WriteUpdate(sb, info, this);
            }
        }

        private sealed class DeleteSpec : SqlSpec, IDeleteSpec
        {
            public DeleteSpec(string tableName, IEnumerable<IWhereElement> where, int top)
            {
                TableName = tableName;
                Where = where;
                Top = top;
            }

            public override ESqlSpec Kind => ESqlSpec.Delete;
            public int Top { get; }
            public string TableName { get; }
            public IEnumerable<IWhereElement> Where { get; }

            public override void WriteSql(StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
            {
                builder?.WriteDelete(sb, info, this);
            }
        }
    }
}
