/*
 * Builds the column descriptions that SQL statement writing uses. Static factories on ColumnSpec
 * pick a nested class for each use: plain, table-aliased, typed, select, aggregate, expression,
 * sort, update expression, and column-with-value. Most factories return null when a required name,
 * type, expression or spec is missing, rather than throwing. Each object appends itself through
 * WriteSql, using a SqlBuilder for name decoration and keywords and an IStatementInfo for
 * parameters. The SqlWriteMode picks the form, and modes a class does not handle fall back to the
 * base writer.
 */
using System;
using System.Globalization;
using System.Text;
using WelriVio.Localization;
using WelriVio.Utility;

namespace WelriVio.Database
{
    /// <summary>
    /// Stores only the column name, set once in the protected constructor, so instances come from
    /// the static factories or from derived classes.
    /// </summary>
    public class ColumnSpec : IColumnSpec
    {
        /// <summary>
        /// A null or empty name gives null instead of an exception, so callers must check the
        /// result.
        /// </summary>
        public static IColumnSpec Create(string columnName)
        {
            if (string.IsNullOrEmpty(columnName))
                return null;
            return new ColumnSpec(columnName);
        }

        /// <summary>
        /// Same as Create(columnName, tableAlias) with an empty table alias.
        /// </summary>
        public static IAliasedColumnSpec CreateAliased(string columnName)
        {
            return Create(columnName, string.Empty);
        }

        /// <summary>
        /// Only the name is checked here; the alias is stored as given.
        /// </summary>
        public static IAliasedColumnSpec Create(string columnName, string tableAlias)
        {
            if (string.IsNullOrEmpty(columnName))
                return null;
            return new AliasedColumnSpec(columnName, tableAlias);
        }

        /// <summary>
        /// Both name and type are required; if either is missing the result is null.
        /// </summary>
        public static ITypedColumnSpec Create(string columnName, Type columnType)
        {
            if (string.IsNullOrEmpty(columnName) || (columnType == null))
                return null;
            return new TypedColumnSpec(columnName, columnType);
        }

        /// <summary>
        /// Mandatory is stored as given and later copied into column-with-value objects by
        /// Create(spec, value, valueIndex).
        /// </summary>
        public static INullableTypedColumnSpec Create(string columnName, Type columnType, bool mandatory)
        {
            if (string.IsNullOrEmpty(columnName) || (columnType == null))
                return null;
            return new NullableTypedColumnSpec(columnName, columnType, mandatory);
        }

        /// <summary>
        /// Select column with no table alias, no column alias and no function.
        /// </summary>
        public static ISelectColumnSpec CreateSelect(string columnName)
        {
            return Create(columnName, null, null, EColumnFunction.None);
        }

        public static ISelectColumnSpec CreateSelect(string columnName, string tableAlias)
        {
            return Create(columnName, tableAlias, null, EColumnFunction.None);
        }

        public static ISelectColumnSpec Create(string columnName, string tableAlias, string columnAlias)
        {
            return Create(columnName, tableAlias, columnAlias, EColumnFunction.None);
        }

        /// <summary>
        /// The shorter select overloads all end here. Only the column name is checked, so null
        /// aliases are allowed, and a null or empty column alias later skips the AS clause.
        /// </summary>
        public static ISelectColumnSpec Create(string columnName, string tableAlias, string columnAlias, EColumnFunction columnFunction)
        {
            if (string.IsNullOrEmpty(columnName))
                return null;
            return new SelectColumnSpec(columnName, tableAlias, columnAlias, columnFunction);
        }

        /// <summary>
        /// Wraps any SQL expression as a select column; a null expression gives null. The
        /// expression writes itself, and the alias is appended after it.
        /// </summary>
        public static ISelectColumnSpec Create(ISqlExpression expression, string columnAlias)
        {
            if (expression != null)
                return new SelectExpressionColumnSpec(expression, columnAlias);
            return null;
        }

        /// <summary>
        /// Unlike most factories this one checks nothing, so a null expression or alias goes
        /// straight into the object.
        /// </summary>
        public static ISelectColumnSpec CreateAggregate(EColumnFunction aggregateFunction, ISqlExpression aggregateExpression, string columnAlias)
        {
            return new AggregateColumnSpec(aggregateFunction, aggregateExpression, columnAlias);
        }

        /// <summary>
        /// The amount defaults to 1, so IncrementColumn writes the column plus one.
        /// </summary>
        public static IColumnAndExpression Create(string columnName, EColumnExpression columnExpression)
        {
            return Create(columnName, columnExpression, 1);
        }

        /// <summary>
        /// The name is not checked, and an object is always created.
        /// </summary>
        public static IColumnAndExpression Create(string columnName, EColumnExpression columnExpression, int amount)
        {
            return new ColumnAndExpression(columnName, columnExpression, amount);
        }

        /// <summary>
        /// valueIndex defaults to -1.
        /// </summary>
        public static IColumnSpecAndValue Create(INullableTypedColumnSpec spec, object value)
        {
            return Create(spec, value, -1);
        }

        /// <summary>
        /// Copies the name, type and Mandatory flag out of the spec instead of keeping a reference
        /// to it, so the value object stands on its own.
        /// </summary>
        public static IColumnSpecAndValue Create(INullableTypedColumnSpec spec, object value, int valueIndex)
        {
            if (spec == null)
                return null;
            return new ColumnSpecAndValue(spec.ColumnName, spec.ColumnType, spec.Mandatory, value, valueIndex);
        }

        /// <summary>
        /// Sort column without a table alias.
        /// </summary>
        public static ISortColumnSpec Create(string columnName, ESortOrder sortOrder)
        {
            return Create(columnName, sortOrder, null);
        }

        public static ISortColumnSpec Create(string columnName, ESortOrder sortOrder, string tableAlias)
        {
            if (string.IsNullOrEmpty(columnName))
                return null;
            return new SortColumnSpec(columnName, sortOrder, tableAlias);
        }

        public string ColumnName
        {
            get { return m_columnName; }
        }

        /// <summary>
        /// Default writer: the decorated column name alone, in every mode. Nothing is written if
        /// builder or sb is null.
        /// </summary>
        public virtual void WriteSql(StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
        {
            if ((builder != null) && (sb != null))
                sb.Append(builder.DecorateName(ColumnName));
        }
        
        protected ColumnSpec(string columnName)
        {
            m_columnName = columnName;
        }
        
        /// <summary>
        /// Column qualified by a table alias. Its writer passes both names to builder.WriteColumn
        /// and ignores the mode.
        /// </summary>
        protected class AliasedColumnSpec : ColumnSpec, IAliasedColumnSpec
        {
            public string TableAlias { get; private set; }

            public AliasedColumnSpec(string columnName, string tableAlias)
                : base(columnName)
            {
                TableAlias = tableAlias;
            }

            public override void WriteSql(StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
            {
                if (builder != null)
                    builder.WriteColumn(sb, TableAlias, ColumnName);
            }
        }
        
        /// <summary>
        /// Select-list column. In SelectColumn mode it writes through builder.WriteFunction,
        /// passing itself so the builder can read its name, alias and function, then an AS clause
        /// when ColumnAlias is set. For example, alias "total" gives the function output, then
        /// AsClause, then the decorated "total". Other modes write the alias-qualified column.
        /// </summary>
        protected class SelectColumnSpec : AliasedColumnSpec, ISelectColumnSpec
        {
            public string ColumnAlias { get; private set; }
            public EColumnFunction ColumnFunction { get; private set; }

            public SelectColumnSpec(string columnName, string tableAlias, string columnAlias, EColumnFunction columnFunction)
                : base(columnName, tableAlias)
            {
                ColumnAlias = columnAlias;;
                ColumnFunction = columnFunction;
            }

            public override void WriteSql(StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
            {
                if (mode != SqlWriteMode.SelectColumn)
                {
                    base.WriteSql(sb, info, builder, mode);
                }
                else if ((builder != null) && (sb != null))
                {
                    builder.WriteFunction(sb, ColumnFunction, this);
                    if (!string.IsNullOrEmpty(ColumnAlias))
                    {
                        sb.Append(builder.AsClause);
                        sb.Append(builder.DecorateName(ColumnAlias));
                    }
                }
            }
        }
        
        /// <summary>
        /// Aggregate select column with no column name or table alias of its own. In SelectColumn
        /// mode builder.WriteAggregateFunction writes the function and expression (info is passed
        /// along), followed by the optional AS clause. Other modes go to the AliasedColumnSpec
        /// writer with both names null.
        /// </summary>
        protected class AggregateColumnSpec : AliasedColumnSpec, ISelectColumnSpec
        {
            public string ColumnAlias { get; }
            public EColumnFunction ColumnFunction { get; }
            public ISqlExpression AggregateExpression { get; }

            public AggregateColumnSpec(EColumnFunction aggregateFunction, ISqlExpression aggregateExpression, string columnAlias)
                : base(null, null)
            {
                ColumnFunction = aggregateFunction;
                AggregateExpression = aggregateExpression;
                ColumnAlias = columnAlias;
            }

            public override void WriteSql(StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
            {
                if (mode != SqlWriteMode.SelectColumn)
                {
                    base.WriteSql(sb, info, builder, mode);
                }
                else if ((builder != null) && (sb != null))
                {
                    builder.WriteAggregateFunction(sb, info, ColumnFunction, AggregateExpression);
                    if (!string.IsNullOrEmpty(ColumnAlias))
                    {
                        sb.Append(builder.AsClause);
                        sb.Append(builder.DecorateName(ColumnAlias));
                    }
                }
            }
        }
        
        /// <summary>
        /// Adds the CLR type of the column; writing is inherited unchanged.
        /// </summary>
        protected class TypedColumnSpec : ColumnSpec, ITypedColumnSpec
        {
            public Type ColumnType { get; private set; }

            public TypedColumnSpec(string columnName, Type columnType)
                : base(columnName)
            {
                ColumnType = columnType;
            }
        }
        
        /// <summary>
        /// Adds whether the column requires a value.
        /// </summary>
        protected class NullableTypedColumnSpec : TypedColumnSpec, INullableTypedColumnSpec
        {
            public bool Mandatory { get; private set; }

            public NullableTypedColumnSpec(string columnName, Type columnType, bool mandatory)
                : base(columnName, columnType)
            {
                Mandatory = mandatory;
            }
        }
        
        /// <summary>
        /// Order-by column. The alias-qualified name is written in every mode, and the direction
        /// keyword is added only in SortColumn mode.
        /// </summary>
        protected class SortColumnSpec : AliasedColumnSpec, ISortColumnSpec
        {
            public ESortOrder SortOrder { get; private set; }

            public SortColumnSpec(string columnName, ESortOrder sortOrder, string tableAlias)
                : base(columnName, tableAlias)
            {
                SortOrder = sortOrder;
            }

            public override void WriteSql(StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
            {
                base.WriteSql(sb, info, builder, mode);
                // NotSpecified writes no keyword; any other order than Ascending is written as
                // descending.
                if ((builder != null) && (sb != null) && (mode == SqlWriteMode.SortColumn) && (SortOrder != ESortOrder.NotSpecified))
                    sb.Append(SortOrder == ESortOrder.Ascending ? builder.AscendingOrder : builder.DescendingOrder);
            }
        }
        
        /// <summary>
        /// Update expression that computes a column from its own current value.
        /// </summary>
        protected class ColumnAndExpression : ColumnSpec, IColumnAndExpression
        {
            public EColumnExpression ColumnExpression { get; private set; }
            public int Amount { get; private set; }

            public EUpdateColumn UpdateType
            {
                get { return EUpdateColumn.UpdateExpression; }
            }

            public ColumnAndExpression(string columnName, EColumnExpression columnExpression, int amount)
                : base(columnName)
            {
                ColumnExpression = columnExpression;
                Amount = amount;
            }

            /// <summary>
            /// ColumnValue writes only the expression; ColumnAssign writes the name, the assign
            /// operator, then the expression; other modes write the plain name.
            /// </summary>
            public override void WriteSql(StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
            {
                if ((mode != SqlWriteMode.ColumnValue) && (mode != SqlWriteMode.ColumnAssign))
                {
                    base.WriteSql(sb, info, builder, mode);
                }
                else if ((sb != null) && (builder != null))
                {
                    // Only Plus supported at the moment
                    string decoratedName = builder.DecorateName(ColumnName);
                    string text = string.Empty;
                    // Example: column Qty with Amount 5 gives decorated Qty, then AddOperator,
                    // then "5". Amount 0 gives just the decorated name. Any other expression kind
                    // leaves text empty.
                    if (ColumnExpression == EColumnExpression.IncrementColumn)
                        text = (Amount != 0) ? decoratedName + builder.AddOperator + ObjectConverter.ToString(Amount) : decoratedName;
                    if (mode == SqlWriteMode.ColumnAssign)
                    {
                        sb.Append(decoratedName);
                        sb.Append(builder.AssignOperator);
                    }
                    sb.Append(text);
                }
            }
        }
        
        /// <summary>
        /// Select column that is an expression rather than a table column, so ColumnName and
        /// TableAlias are null and the function is None.
        /// </summary>
        protected class SelectExpressionColumnSpec : ISelectColumnSpec
        {
            public ISqlExpression Expression { get; }
            public string ColumnAlias { get; }

            public EColumnFunction ColumnFunction
            {
                get { return EColumnFunction.None; }
            }

            public string TableAlias
            {
                get { return null; }
            }

            public string ColumnName
            {
                get { return null; }
            }

            public SelectExpressionColumnSpec(ISqlExpression expression, string columnAlias)
            {
                Expression = expression;
                ColumnAlias = columnAlias;
            }

            /// <summary>
            /// Writes the expression in the given mode, then the AS clause when an alias is set;
            /// sb, builder and Expression must be non-null here.
            /// </summary>
            public void WriteSql(StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
            {
                Expression.WriteSql(sb, info, builder, mode);
                if (!string.IsNullOrEmpty(ColumnAlias))
                {
                    sb.Append(builder.AsClause);
                    sb.Append(builder.DecorateName(ColumnAlias));
                }
            }
        }
        
        /// <summary>
        /// Column paired with a value to insert or update. The value never goes into the SQL text;
        /// it is only handed to info.WriteParameter along with the column type and ValueIndex.
        /// </summary>
        protected class ColumnSpecAndValue : NullableTypedColumnSpec, IColumnSpecAndValue
        {
            public object Value { get; private set; }
            public int ValueIndex { get; private set; }
            public EUpdateColumn UpdateType
            {
                get { return EUpdateColumn.UpdateValue; }
            }

            public ColumnSpecAndValue(string columnName, Type columnType, bool mandatory, object value, int valueIndex)
                : base(columnName, columnType, mandatory)
            {
                Value = value;
                ValueIndex = valueIndex;
            }

            /// <summary>
            /// For log and debug output; formatting uses the invariant culture.
            /// </summary>
            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture,
                    "ColumnName = {0}, Value = {1}", ColumnName, Value);
            }

            public override void WriteSql(StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
            {
                if ((mode != SqlWriteMode.ColumnValue) && (mode != SqlWriteMode.ColumnAssign))
                {
                    base.WriteSql(sb, info, builder, mode);
                }
                else if ((sb != null) && (builder != null) && (info != null))
                {
                    if (mode == SqlWriteMode.ColumnAssign)
                    {
                        sb.Append(builder.DecorateName(ColumnName));
                        sb.Append(builder.AssignOperator);
                    }
                    // ColumnValue mode writes only this parameter; ColumnAssign puts the name and
                    // assign operator before it.
                    info.WriteParameter(sb, ColumnType, Value, ValueIndex);
                }
            }
        }

        /// <summary>
        /// Set once in the constructor; the aggregate column passes null here.
        /// </summary>
        private string m_columnName;
    }
}
