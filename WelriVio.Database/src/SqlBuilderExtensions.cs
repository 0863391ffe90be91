/*
 * Extension helpers that turn SqlBuilder's dialect strings (operators, clause keywords, function
 * prologs and epilogs) into SQL text appended to a StringBuilder. The spec classes call them from
 * their WriteSql methods. Examples are JoinSpec using JoinText and WriteFunction, and where
 * clauses going through WriteWhere. Each writer does nothing when the builder or target
 * StringBuilder is null. Each text lookup returns an empty string for an unmapped enum value.
 * Other helpers test flags on the ParameterUsage, MetaTableClass and DdlChoice enums, and give
 * BuildSql and BuildDdl overloads with default options.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using WelriVio.Utility;

namespace WelriVio.Database
{
    public static class SqlBuilderExtensions
    {
        /// <summary>
        /// True only when every bit of flag is also set in source. With source = A|B, flag A gives
        /// true and flag A|C gives false. A zero flag always gives true, because (x &amp; 0) == 0.
        /// </summary>
        public static Boolean IsSet(this ParameterUsage source, ParameterUsage flag)
        {
            return (source & flag) == flag;
        }

        /// <summary>
        /// Build an SQL expression, as specified in the spec, assuming parameters are required.
        /// </summary>
        /// <param name="builder">This <see cref="SqlBuilder"/> instance.</param>
        /// <param name="command">The <see cref="DbCommand"/> instance to which the parameters should be added.</param>
        /// <param name="source">The <see cref="ISqlSpec"/> from which the SQL will be generated.</param>
        /// <returns>An <see cref="IEnumerable{DbParameter}"/> collection of these parameters that have been added.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when this <paramref name="builder"/> reference is <c>null</c>.</exception>
        public static IEnumerable<DbParameter> BuildSql(this SqlBuilder builder, DbCommand command, ISqlSpec source)
        {
            if (builder == null)
            {
                throw new ArgumentNullException("builder");
            }
            else
            {
                // Fills in ParameterUsage.CreateNew as the parameter handling for the
                // three-argument overload.
                return builder.BuildSql(command, source, ParameterUsage.CreateNew);
            }
        }

        /// <summary>
        /// Same bitwise test as the ParameterUsage overload: every bit of flag must be present in
        /// source.
        /// </summary>
        public static Boolean IsSet(this MetaTableClass source, MetaTableClass flag)
        {
            return (source & flag) == flag;
        }

        public static Boolean IsSet(this DdlChoice source, DdlChoice flag)
        {
            return (source & flag) == flag;
        }

        /// <summary>
        /// Build an SQL expression, as specified in the spec, assuming all elements of the
        /// specification are required.
        /// </summary>
        /// <param name="builder">This <see cref="SqlBuilder"/> instance.</param>
        /// <param name="model">The <see cref="IMetaModel"/> instance from which the DDL should be generated.</param>
        /// <returns>An <see cref="IEnumerable{String}"/> collection of SQL statements.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when this <paramref name="builder"/> reference is <c>null</c>.</exception>
        public static IEnumerable<String> BuildDdl(this SqlBuilder builder, IMetaModel model)
        {
            if (builder == null)
            {
                throw new ArgumentNullException("builder");
            }
            else
            {
                // Defaults to a creation script covering every table class.
                return builder.BuildDdl(model, DdlChoice.CreateScript, MetaTableClass.All);
            }
        }

        /// <summary>
        /// With alias "t" and column "c", writes DecorateTableName("t"), then NameQualifier, then
        /// DecorateName("c"). A null or empty alias leaves just the decorated column name.
        /// </summary>
        public static void WriteColumn(this SqlBuilder builder, StringBuilder sb, String tableAlias, String columnName)
        {
            if (builder != null && sb != null)
            {
                if (!String.IsNullOrEmpty(tableAlias))
                {
                    sb.Append(builder.DecorateTableName(tableAlias));
                    sb.Append(builder.NameQualifier);
                }
                // The alias goes through DecorateTableName, while the column goes through
                // DecorateName.
                sb.Append(builder.DecorateName(columnName));
            }
        }

        /// <summary>
        /// Writes each non-null value through its own WriteSql, with CommaSeparator between them.
        /// Nulls are skipped and do not set first, so the list never starts with a separator or
        /// doubles one.
        /// </summary>
        public static void WriteCommaSeparatedList<T>(this SqlBuilder builder, StringBuilder sb, IStatementInfo info, SqlWriteMode mode, IEnumerable<T> values) where T:IWriteSql
        {
            if (sb != null && values != null && builder != null)
            {
                bool first = true;

                foreach (T value in values)
                {
                    if (value != null)
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            sb.Append(builder.CommaSeparator);
                        }
                        value.WriteSql(sb, info, builder, mode);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a WHERE clause from the elements in order. An element's own Operand decides the
        /// AND, OR or NoOperand text written in front of it. Each element is written in
        /// WhereElement mode.
        /// </summary>
        public static void WriteWhere(this SqlBuilder builder, StringBuilder sb, IStatementInfo info, IEnumerable<IWhereElement> elements)
        {
            if (builder != null && sb != null && info != null && elements != null)
            {
                // Only when at least one element is non-null is the WHERE keyword written, so an
                // all-null list leaves sb untouched.
                if (elements.Any(x => x != null))
                {
                    bool operand = false;

                    sb.Append(builder.WhereClause);
                    foreach (IWhereElement element in elements)
                    {
                        if (element != null)
                        {
                            // The first element gets no operand, and neither does the element
                            // right after a PushBracket. For example, for [A, PushBracket, B], A
                            // is written bare, PushBracket gets its operand, and B is written bare
                            // inside the bracket.
                            if (operand)
                            {
                                switch (element.Operand)
                                {
                                    case EOperand.And:
                                        sb.Append(builder.AndOperand);
                                        break;
                                    case EOperand.Or:
                                        sb.Append(builder.OrOperand);
                                        break;
                                    default:
                                        sb.Append(builder.NoOperand);
                                        break;
                                }
                            } // operand

                            // The flag is cleared only after a PushBracket and set after any other
                            // element kind.
                            operand = (element.Kind != EWhereElement.PushBracket);

                            element.WriteSql(sb, info, builder, SqlWriteMode.WhereElement);
                        } // element
                    } // for
                } // can write
            } // parameters
        }

        /// <summary>
        /// Maps the six scalar comparisons to the builder's operator text. Any other
        /// EComparisonMethod value, or a null builder, gives an empty string.
        /// </summary>
        public static string ComparisonText(this SqlBuilder builder, EComparisonMethod comparer)
        {
            string value = string.Empty;
            if (builder != null)
            {
                switch (comparer)
                {
                    case EComparisonMethod.Equals:
                        value = builder.EqualOperator;
                        break;
                    case EComparisonMethod.NotEqual:
                        value = builder.NotEqualOperator;
                        break;
                    case EComparisonMethod.LessThan:
                        value = builder.LessThanOperator;
                        break;
                    case EComparisonMethod.NotLessThan:
                        value = builder.NotLessThanOperator;
                        break;
                    case EComparisonMethod.GreaterThan:
                        value = builder.GreaterThanOperator;
                        break;
                    case EComparisonMethod.NotGreaterThan:
                        value = builder.NotGreaterThanOperator;
                        break;
                }
            }
            return value;
        }

        /// <summary>
        /// Gives the list-membership form of a comparison: Equals maps to InOperator and NotEqual
        /// to NotInOperator. Ordering comparisons have no list form here and return an empty
        /// string.
        /// </summary>
        public static string MultiComparisonText(this SqlBuilder builder, EComparisonMethod comparer)
        {
            string value = string.Empty;
            if (builder != null)
            {
                switch (comparer)
                {
                    case EComparisonMethod.Equals:
                        value = builder.InOperator;
                        break;
                    case EComparisonMethod.NotEqual:
                        value = builder.NotInOperator;
                        break;
                }
            }
            return value;
        }

        /// <summary>
        /// Gives the null-test form: Equals maps to IsNullOperator and NotEqual to
        /// IsNotNullOperator. Every other value returns an empty string.
        /// </summary>
        public static string NullComparisonText(this SqlBuilder builder, EComparisonMethod comparer)
        {
            string value = string.Empty;
            if (builder != null)
            {
                switch (comparer)
                {
                    case EComparisonMethod.Equals:
                        value = builder.IsNullOperator;
                        break;
                    case EComparisonMethod.NotEqual:
                        value = builder.IsNotNullOperator;
                        break;
                }
            }
            return value;
        }

        /// <summary>
        /// Maps the four join types to their clause text. Unmapped values return an empty string,
        /// so callers then write no join keyword.
        /// </summary>
        public static string JoinText(this SqlBuilder builder, EJoinType join)
        {
            string value = string.Empty;
            if (builder != null)
            {
                switch (join)
                {
                    case EJoinType.Inner:
                        value = builder.InnerJoinClause;
                        break;
                    case EJoinType.LeftOuter:
                        value = builder.LeftOuterJoinClause;
                        break;
                    case EJoinType.RightOuter:
                        value = builder.RightOuterJoinClause;
                        break;
                    case EJoinType.FullOuter:
                        value = builder.FullOuterJoinClause;
                        break;
                }
            }
            return value;
        }

        /// <summary>
        /// Writes a column, either bare or wrapped in the builder's prolog and epilog for one
        /// aggregate. For example, MaxFunction on t.c writes MaxFunctionProlog, then the qualified
        /// column, then MaxFunctionEpilog. A null column, or a function value not listed, writes
        /// nothing.
        /// </summary>
        public static void WriteFunction(this SqlBuilder builder, StringBuilder sb, EColumnFunction func, IAliasedColumnSpec column)
        {
            if (builder != null && sb != null && column != null)
            {
                switch (func)
                {
                    case EColumnFunction.None:
                        WriteColumn(builder, sb, column.TableAlias, column.ColumnName);
                        break;
                    case EColumnFunction.MaxFunction:
                        sb.Append(builder.MaxFunctionProlog);
                        WriteColumn(builder, sb, column.TableAlias, column.ColumnName);
                        sb.Append(builder.MaxFunctionEpilog);
                        break;
                    case EColumnFunction.MinFunction:
                        sb.Append(builder.MinFunctionProlog);
                        WriteColumn(builder, sb, column.TableAlias, column.ColumnName);
                        sb.Append(builder.MinFunctionEpilog);
                        break;
                    case EColumnFunction.CountFunction:
                        sb.Append(builder.CountFunctionProlog);
                        WriteColumn(builder, sb, column.TableAlias, column.ColumnName);
                        sb.Append(builder.CountFunctionEpilog);
                        break;
                    case EColumnFunction.SumFunction:
                        sb.Append(builder.SumFunctionProlog);
                        WriteColumn(builder, sb, column.TableAlias, column.ColumnName);
                        sb.Append(builder.SumFunctionEpilog);
                        break;
                    case EColumnFunction.AvgFunction:
                        sb.Append(builder.AvgFunctionProlog);
                        WriteColumn(builder, sb, column.TableAlias, column.ColumnName);
                        sb.Append(builder.AvgFunctionEpilog);
                        break;
                }
            }
        }

        /// <summary>
        /// Like WriteFunction, but the aggregate wraps any IWriteSql rendered in Statement mode
        /// instead of a single column. EColumnFunction.None has no case, so it writes nothing at
        /// all.
        /// </summary>
        public static void WriteAggregateFunction(this SqlBuilder builder, StringBuilder sb, IStatementInfo info, EColumnFunction func, IWriteSql aggregateExpression)
        {
            if (builder != null && sb != null)
            {
                switch (func)
                {
                    case EColumnFunction.MaxFunction:
                        sb.Append(builder.MaxFunctionProlog);
                        // A null expression still produces the prolog and epilog with nothing
                        // between them.
                        if (aggregateExpression != null)
                        {
                            aggregateExpression.WriteSql(sb, info, builder, SqlWriteMode.Statement);
                        }
                        sb.Append(builder.MaxFunctionEpilog);
                        break;
                    case EColumnFunction.MinFunction:
                        sb.Append(builder.MinFunctionProlog);
                        if (aggregateExpression != null)
                        {
                            aggregateExpression.WriteSql(sb, info, builder, SqlWriteMode.Statement);
                        }
                        sb.Append(builder.MinFunctionEpilog);
                        break;
                    case EColumnFunction.CountFunction:
                        sb.Append(builder.CountFunctionProlog);
                        if (aggregateExpression != null)
                        {
                            aggregateExpression.WriteSql(sb, info, builder, SqlWriteMode.Statement);
                        }
                        sb.Append(builder.CountFunctionEpilog);
                        break;
                    case EColumnFunction.SumFunction:
                        sb.Append(builder.SumFunctionProlog);
                        if (aggregateExpression != null)
                        {
                            aggregateExpression.WriteSql(sb, info, builder, SqlWriteMode.Statement);
                        }
                        sb.Append(builder.SumFunctionEpilog);
                        break;
                    case EColumnFunction.AvgFunction:
                        sb.Append(builder.AvgFunctionProlog);
                        if (aggregateExpression != null)
                        {
                            aggregateExpression.WriteSql(sb, info, builder, SqlWriteMode.Statement);
                        }
                        sb.Append(builder.AvgFunctionEpilog);
                        break;
                }
            }
        }

        /// <summary>
        /// Only a positive offset is written, as OffsetProlog, then the number converted through
        /// ObjectConverter.ToString, then OffsetEpilog. Zero or a negative value leaves sb
        /// unchanged.
        /// </summary>
        public static void WriteOffset(this SqlBuilder builder, StringBuilder sb, int offset)
        {
            if (builder != null && sb != null)
            {
                if (offset > 0)
                {
                    sb.Append(builder.OffsetProlog);
                    sb.Append(ObjectConverter.ToString(offset));
                    sb.Append(builder.OffsetEpilog);
                }
            }
        }

        /// <summary>
        /// Works like WriteOffset: a limit of 0 or less writes nothing, so zero means no limit
        /// clause.
        /// </summary>
        public static void WriteLimit(this SqlBuilder builder, StringBuilder sb, int limit)
        {
            if (builder != null && sb != null)
            {
                if (limit > 0)
                {
                    sb.Append(builder.LimitProlog);
                    sb.Append(ObjectConverter.ToString(limit));
                    sb.Append(builder.LimitEpilog);
                }
            }
        }
    }
}
