/*
 * Turns statement specs into command text with bound parameters, and turns table and view metadata
 * into DDL strings. BuildSql creates a StatementInfo for the command and asks the spec to write
 * itself. The spec calls back into WriteSelect, WriteInsert, WriteUpdate or WriteDelete, and every
 * value goes through the StatementInfo, which creates or reuses a command parameter for it.
 * BuildDdl picks tables by classification and emits drop, create and index statements in a fixed
 * order per table. A derived dialect supplies the abstract strings and may override the virtual
 * operators, the column definition and the handling of a delete with a limit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace WelriVio.Database
{
    /// <summary>
    /// Writes SQL for the statement specs and the DDL for a meta-model. A provider derives from it
    /// with its dialect: quoting, limit placement, column types and its own functions. Values never
    /// go into the text; they are bound as command parameters.
    /// </summary>
    public abstract class SqlBuilder
    {
        #region Dialect

        public abstract string DecorateName(string name);
        public abstract string DecorateTableName(string name);
        public abstract string ZeroIfNullFunctionProlog { get; }
        public abstract string EmptyColumnName { get; }
        public abstract string ConcatOperator { get; }
        public abstract bool SupportsXor { get; }
        public abstract LimitPosition LimitPlacement { get; }
        public abstract string LimitProlog { get; }
        public abstract string LimitEpilog { get; }
        public abstract string OffsetProlog { get; }
        public abstract string OffsetEpilog { get; }
        public abstract string WeltadorDateTimeAddYearsFunction { get; }
        public abstract string WeltadorDateTimeAddMonthsFunction { get; }
        public abstract string WeltadorDateTimeAddDaysFunction { get; }
        public abstract string WeltadorDateTimeAddHoursFunction { get; }
        public abstract string WeltadorDateTimeAddMinutesFunction { get; }
        public abstract string WeltadorDateTimeAddSecondsFunction { get; }
        public abstract string WeltadorDateTimeDateFunction { get; }
        public abstract string WeltadorDateTimeTimeFunction { get; }
        public abstract string WeltadorDateTimeFormatFunction { get; }
        public abstract string WeltadorDateTimeNow { get; }
        public abstract string WeltadorDateTimeNowDate { get; }
        public abstract string ScopeIdentityFuncName { get; }
        public abstract string RowsAffectedFuncName { get; }

        /// <summary>
        /// The statement that reads the identity of the last insert, or null when the insert
        /// statement itself returns it.
        /// </summary>
        public abstract string ScopeIdentityCommand(IInsertBase spec);

        protected abstract string PragmaTableInfo { get; }
        protected abstract string StatementTerminator { get; }
        protected abstract string DropTableClause { get; }
        protected abstract string DropViewClause { get; }

        /// <summary>
        /// Lets a dialect write a delete with a Top limit its own way; true when it wrote the
        /// statement.
        /// </summary>
        public virtual bool HandleDeleteTop(IDeleteSpec spec, StringBuilder sb, IStatementInfo info)
        {
            // With this default, WriteDelete writes a plain DELETE and never emits the spec's Top.
            return false;
        }

        /// <summary>
        /// The base writes the column name; the dialect appends its type and constraints.
        /// </summary>
        protected virtual void WriteColumnDefinition(StringBuilder sb, IMetaDataMember member)
        {
            // Only the decorated column name is written, and a null builder or member appends
            // nothing.
            if ((sb != null) && (member != null))
                sb.Append(DecorateName(member.ColumnName));
        }

        protected abstract void WriteTableConstraints(StringBuilder sb, IMetaTable table);

        /// <summary>
        /// The virtual defaults carry their own spacing, so writers append them back to back. For
        /// example, WhereClause is " WHERE " and IsNullOperator is " IS NULL" with no trailing
        /// space. An override must keep the same spacing or words run together.
        /// </summary>
        public virtual bool SupportsUpsert => false;
        public virtual string ParameterProlog => "@";
        public virtual string AggregateAsterisk => "*";
        public virtual string NameQualifier => ".";
        public virtual string AliasSeparator => " ";
        public virtual string CommaSeparator => ", ";
        public virtual string OpenBracket => "(";
        public virtual string CloseBracket => ")";
        public virtual string AsClause => " AS ";
        public virtual string WhereClause => " WHERE ";
        public virtual string OrderByClause => " ORDER BY ";
        public virtual string OnClause => " ON ";
        public virtual string AndOperand => " AND ";
        public virtual string OrOperand => " OR ";
        public virtual string NoOperand => " ";
        public virtual string EqualOperator => " = ";
        public virtual string NotEqualOperator => " <> ";
        public virtual string LessThanOperator => " < ";
        public virtual string NotLessThanOperator => " >= ";
        public virtual string GreaterThanOperator => " > ";
        public virtual string NotGreaterThanOperator => " <= ";
        public virtual string InOperator => " IN ";
        public virtual string NotInOperator => " NOT IN ";
        public virtual string IsNullOperator => " IS NULL";
        public virtual string IsNotNullOperator => " IS NOT NULL";
        public virtual string AssignOperator => " = ";
        public virtual string AddOperator => " + ";
        public virtual string TrueLiteral => "1";
        public virtual string FalseLiteral => "0";
        public virtual string AscendingOrder => " ASC";
        public virtual string DescendingOrder => " DESC";
        public virtual string InnerJoinClause => " INNER JOIN ";
        public virtual string LeftOuterJoinClause => " LEFT OUTER JOIN ";
        public virtual string RightOuterJoinClause => " RIGHT OUTER JOIN ";
        public virtual string FullOuterJoinClause => " FULL OUTER JOIN ";
        public virtual string MaxFunctionProlog => "MAX(";
        public virtual string MaxFunctionEpilog => ")";
        public virtual string MinFunctionProlog => "MIN(";
        public virtual string MinFunctionEpilog => ")";
        public virtual string CountFunctionProlog => "COUNT(";
        public virtual string CountFunctionEpilog => ")";
        public virtual string SumFunctionProlog => "SUM(";
        public virtual string SumFunctionEpilog => ")";
        public virtual string AvgFunctionProlog => "AVG(";
        public virtual string AvgFunctionEpilog => ")";

        /// <summary>
        /// A null compares with IS NULL rather than through a parameter.
        /// </summary>
        public virtual bool ValueIsNull(Type columnType, object value)
        {
            // The base decides on the value alone: both null and DBNull.Value count as null.
            return value == null || value is DBNull;
        }

        #endregion

        #region Statements

        /// <summary>
        /// Writes the statement into the command text and binds its values. With Clear the
        /// command's parameters are dropped first; otherwise a parameter already on the command for
        /// a value index is reused and only gets the new value. Returns the statement's parameters.
        /// </summary>
        public IEnumerable<DbParameter> BuildSql(DbCommand command, ISqlSpec spec, ParameterUsage usage)
        {
            // Both arguments are checked before the command is touched, so a call that fails here
            // leaves its parameters and text as they were.
            if (command == null)
                throw new ArgumentNullException(nameof(command));
            if (spec == null)
                throw new ArgumentNullException(nameof(spec));

            // Without Clear the existing parameters stay, and WriteParameter finds one by its
            // value index and only replaces its value. For example, building the same spec twice
            // reuses p0 instead of adding a second p0.
            if (usage.IsSet(ParameterUsage.Clear))
                command.Parameters.Clear();
            // A fresh StatementInfo per call collects only the parameters this statement writes.
            // The returned list can therefore be shorter than command.Parameters when older
            // parameters were kept.
            var info = new StatementInfo(this, command);
            var sb = new StringBuilder();
            // The spec dispatches back to the matching Write method of this builder, so the
            // dialect's overrides apply.
            spec.WriteSql(sb, info, this, SqlWriteMode.Statement);
            // The terminator is appended once, after the whole statement, and the new text
            // replaces any previous CommandText.
            sb.Append(StatementTerminator);
            command.CommandText = sb.ToString();
            return info.Parameters;
        }

        public virtual void WriteSelect(StringBuilder sb, IStatementInfo info, ISelectSpec spec)
        {
            // A null builder or spec writes nothing and raises no error.
            if (sb == null || spec == null)
                return;
            sb.Append("SELECT ");
            if (spec.Distinct)
                sb.Append("DISTINCT ");
            // The limit is written here only for the LimitOnlyAtStart placement and only when an
            // OrderBy exists. It then sits between SELECT (or DISTINCT) and the columns, and a
            // select without an OrderBy gets no limit at this point.
            if ((LimitPlacement == LimitPosition.LimitOnlyAtStart) && (spec.OrderBy != null))
                this.WriteLimit(sb, spec.OrderBy.Limit);
            // A null column list, or one with only null entries, gets EmptyColumnName in the
            // column slot.
            if (spec.Columns != null && spec.Columns.Any(x => x != null))
                this.WriteCommaSeparatedList(sb, info, SqlWriteMode.SelectColumn, spec.Columns);
            else
                sb.Append(EmptyColumnName);
            if (spec.From != null)
            {
                sb.Append(" FROM ");
                spec.From.WriteSql(sb, info, this, SqlWriteMode.Statement);
            }
            if (spec.Joins != null)
            {
                // Null joins are skipped and nothing is appended between joins, so each join
                // writes its own keyword and spacing.
                foreach (var join in spec.Joins.Where(x => x != null))
                    join.WriteSql(sb, info, this, SqlWriteMode.Statement);
            }
            if (spec.Where != null)
                this.WriteWhere(sb, info, spec.Where);
            // GROUP BY appears only when at least one element is non-null. Its columns use Column
            // mode, while the select columns above use SelectColumn mode.
            if (spec.GroupBy != null && spec.GroupBy.Any(x => x != null))
            {
                sb.Append(" GROUP BY ");
                this.WriteCommaSeparatedList(sb, info, SqlWriteMode.Column, spec.GroupBy);
            }
            // The order-by comes last, after GROUP BY, and writes its own clause.
            spec.OrderBy?.WriteSql(sb, info, this, SqlWriteMode.Statement);
        }

        public virtual void WriteInsert(StringBuilder sb, IStatementInfo info, IInsertSpec spec)
        {
            if (sb == null || spec == null)
                return;
            sb.Append("INSERT INTO ");
            sb.Append(DecorateTableName(spec.TableName));
            sb.Append(" ");
            sb.Append(OpenBracket);
            // The column list is enumerated twice, once for names and once for values. It must
            // yield the same columns in the same order both times, so that the i-th name pairs
            // with the i-th value.
            this.WriteCommaSeparatedList(sb, info, SqlWriteMode.Column, spec.Columns);
            sb.Append(CloseBracket);
            sb.Append(" VALUES ");
            sb.Append(OpenBracket);
            this.WriteCommaSeparatedList(sb, info, SqlWriteMode.ColumnValue, spec.Columns);
            sb.Append(CloseBracket);
        }

        public virtual void WriteUpdate(StringBuilder sb, IStatementInfo info, IUpdateSpec spec)
        {
            if (sb == null || spec == null)
                return;
            sb.Append("UPDATE ");
            sb.Append(DecorateTableName(spec.TableName));
            sb.Append(" SET ");
            // A null Where leaves out the WHERE clause, so every row is updated.
            this.WriteCommaSeparatedList(sb, info, SqlWriteMode.ColumnAssign, spec.Columns);
            if (spec.Where != null)
                this.WriteWhere(sb, info, spec.Where);
        }

        public virtual void WriteDelete(StringBuilder sb, IStatementInfo info, IDeleteSpec spec)
        {
            // The dialect hook runs before anything is appended, and only with a non-null builder
            // and spec. When it returns true it has written the whole delete and the base adds
            // nothing.
            if (sb == null || spec == null || HandleDeleteTop(spec, sb, info))
                return;
            sb.Append("DELETE FROM ");
            sb.Append(DecorateTableName(spec.TableName));
            // A null Where deletes every row.
            if (spec.Where != null)
                this.WriteWhere(sb, info, spec.Where);
        }

        #endregion

        #region DDL

        /// <summary>
        /// DDL for the tables of the model whose classification shares a flag with classes.
        /// </summary>
        public IEnumerable<string> BuildDdl(IMetaModel model, DdlChoice choice, MetaTableClass classes)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));
            // A null table sequence from the model counts as empty.
            var tables = model.GetTables() ?? Enumerable.Empty<IMetaTable>();
            // A table is kept when its classification shares at least one flag with classes. For
            // example, asking for two flags picks tables that have either one.
            return BuildDdl(tables.Where(x => (x.Classification & classes) != MetaTableClass.None), choice);
        }

        /// <summary>
        /// Per table, in this order: drop, create (the key constraint only with PrimaryIndex), then
        /// the other indexes. Views are created from their select spec and get no indexes.
        /// </summary>
        public IEnumerable<string> BuildDdl(IEnumerable<IMetaTable> tables, DdlChoice choice)
        {
            var result = new List<string>();
            // Unlike the model overload, a null sequence gives an empty list instead of an
            // exception.
            if (tables == null)
                return result;
            foreach (var table in tables.Where(x => x != null))
            {
                var isView = table.TableImplementation == TableImplementation.View;
                if (choice.IsSet(DdlChoice.DropTable))
                    result.Add((isView ? DropViewClause : DropTableClause) + DecorateTableName(table.TableName) + StatementTerminator);
                if (choice.IsSet(DdlChoice.CreateTable))
                    result.Add(isView ? CreateView(table) : CreateTable(table, choice.IsSet(DdlChoice.PrimaryIndex)));
                // Indexes follow the create for their own table, one string each. Views and null
                // indexes are skipped.
                if (choice.IsSet(DdlChoice.OtherIndex) && !isView && table.Indexes != null)
                    result.AddRange(table.Indexes.Where(x => x != null).Select(x => CreateIndex(table, x)));
            }
            return result;
        }

        public string BuildTableInfoDdl(IMetaTable table)
        {
            if (table == null)
                throw new ArgumentNullException(nameof(table));
            return PragmaTableInfo + OpenBracket + DecorateTableName(table.TableName) + CloseBracket + StatementTerminator;
        }

        public IEnumerable<string> BuildAddColumnDdl(IMetaTable table, IMetaDataMember member)
        {
            if (table == null)
                throw new ArgumentNullException(nameof(table));
            if (member == null)
                throw new ArgumentNullException(nameof(member));
            var sb = new StringBuilder("ALTER TABLE ");
            sb.Append(DecorateTableName(table.TableName));
            sb.Append(" ADD COLUMN ");
            // Uses the same column definition as CREATE TABLE, so a dialect's type and constraint
            // text applies to added columns too.
            WriteColumnDefinition(sb, member);
            sb.Append(StatementTerminator);
            return new[] { sb.ToString() };
        }

        private string CreateTable(IMetaTable table, bool withKey)
        {
            var sb = new StringBuilder("CREATE TABLE ");
            sb.Append(DecorateTableName(table.TableName));
            sb.Append(" (");
            var first = true;
            // Null members are skipped. Each column goes on its own indented line, with a comma
            // before every column but the first.
            foreach (var member in table.DataMembers.Where(x => x != null))
            {
                sb.Append(first ? "\r\n    " : ",\r\n    ");
                first = false;
                WriteColumnDefinition(sb, member);
            }
            if (withKey)
                WriteTableConstraints(sb, table);
            sb.Append(CloseBracket);
            sb.Append(StatementTerminator);
            return sb.ToString();
        }

        private string CreateView(IMetaTable table)
        {
            var select = table.CreateViewSelectSpec();
            // A view with no select spec stops the whole DDL build with an exception.
            if (select == null)
                throw new InvalidOperationException("No select spec for view " + table.TableName);
            var sb = new StringBuilder("CREATE VIEW ");
            sb.Append(DecorateTableName(table.TableName));
            sb.Append(AsClause);
            // This StatementInfo has no command, so any value written into the view's select
            // throws instead of becoming a parameter.
            select.WriteSql(sb, new StatementInfo(this, null), this, SqlWriteMode.Statement);
            sb.Append(StatementTerminator);
            return sb.ToString();
        }

        private string CreateIndex(IMetaTable table, IMetaIndex index)
        {
            var sb = new StringBuilder(index.Unique ? "CREATE UNIQUE INDEX " : "CREATE INDEX ");
            sb.Append(DecorateName(index.IndexName));
            sb.Append(" ON ");
            sb.Append(DecorateTableName(table.TableName));
            sb.Append(" ");
            sb.Append(OpenBracket);
            // No statement info is passed, and the index columns are written in Column mode.
            this.WriteCommaSeparatedList(sb, null, SqlWriteMode.Column, index.Columns);
            sb.Append(CloseBracket);
            sb.Append(StatementTerminator);
            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// Binds the values of one statement. Without a command (view DDL) there is nothing to bind
        /// values to, so a value is refused.
        /// </summary>
        private sealed class StatementInfo : IStatementInfo
        {
            private readonly SqlBuilder m_builder;
            private readonly DbCommand m_command;
            /// <summary>
            /// Holds the parameters this statement wrote, each once, in first-use order; the
            /// command itself may hold more.
            /// </summary>
            private readonly List<DbParameter> m_parameters;

            public StatementInfo(SqlBuilder builder, DbCommand command)
            {
                m_builder = builder;
                m_command = command;
                m_parameters = new List<DbParameter>();
                // StatementNow is taken once here, so every use of it within one statement reads
                // the same time.
                StatementNow = DbInternal.Now;
            }

            public DateTime StatementNow { get; }

            public IEnumerable<DbParameter> Parameters => m_parameters;

            public void WriteParameter(StringBuilder sb, Type parameterType, object value, int valueIndex)
            {
                // This is the view DDL path, whose StatementInfo is built without a command.
                if (m_command == null)
                    throw new InvalidOperationException("Statement takes no parameters");

                // Only a non-negative value index looks for an existing parameter; a negative
                // index always creates a new one.
                var parameter = valueIndex >= 0 ? m_command.Parameters.FirstOrDefault(x => x.ValueIndex == valueIndex) : null;
                if (parameter == null)
                {
                    // A null type falls back to string. The value index is kept on the parameter
                    // so that a later build can find it.
                    parameter = m_command.CreateParameter(NewId(valueIndex), parameterType ?? typeof(string), valueIndex);
                    m_command.Parameters.Add(parameter);
                }
                // A reused parameter gets the new value. If one statement writes the same index
                // twice, the last value is bound in both places.
                parameter.Value = value;
                // This check keeps a parameter that appears twice in one statement from being
                // listed twice.
                if (!m_parameters.Contains(parameter))
                    m_parameters.Add(parameter);
                // With a null builder the parameter is bound but no placeholder is written.
                sb?.Append(parameter.Name);
            }

            /// <summary>
            /// p{index} for a value with a fixed index, else the next free v{n}.
            /// </summary>
            private string NewId(int valueIndex)
            {
                // For example, value index 3 gives p3.
                if (valueIndex >= 0)
                    return "p" + valueIndex.ToString(CultureInfo.InvariantCulture);
                // The search starts at the current parameter count and compares ids without regard
                // to case. For example, with p0 and v1 on the command it tries v2, then v3, and so
                // on until an id is free.
                var n = m_command.Parameters.Count;
                string id;
                do
                {
                    id = "v" + (n++).ToString(CultureInfo.InvariantCulture);
                }
                while (m_command.Parameters.Any(x => string.Equals(x.Id, id, StringComparison.OrdinalIgnoreCase)));
                return id;
            }
        }
    }
}
