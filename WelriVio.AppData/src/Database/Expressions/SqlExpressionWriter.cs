/*
 * Turns an expression tree that has already been retargeted to database columns into SQL text,
 * appended to a StringBuilder. Dialect pieces such as brackets, separators, AND, concatenation and
 * the date format function come from the SqlBuilder. WriteSql dispatches on the node type and
 * recurses; it hands unary and binary nodes to WriteUnary and WriteBinary, which call back into
 * WriteSql for their operands. Constants reach WriteValue, which writes null and booleans inline
 * and registers every other value through IStatementInfo. A node shape not handled throws
 * NotSupportedException.
 */
using System;
using System.Linq.Expressions;
using System.Text;
using WelriVio.AppData.Expressions;
using WelriVio.Database;

namespace WelriVio.AppData.Database.Expressions
{
    /// <summary>
    /// Writes an expression tree whose attributes have been resolved to columns as SQL. Values
    /// become parameters; a comparison with null becomes IS [NOT] NULL.
    /// </summary>
    internal static class SqlExpressionWriter
    {
        /// <summary>
        /// Cases are tested in order. A MethodExpression only matches as Internal.FormatDateTime
        /// with exactly two arguments; any other method call falls through to the exception.
        /// </summary>
        public static void WriteSql(Expression expression, StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
        {
            switch (expression)
            {
                case DbColumnSpecExpression column:
                    builder.WriteColumn(sb, column.Column.TableAlias, column.Column.ColumnName);
                    break;
                // A subselect is written in Statement mode inside the builder's brackets, whatever
                // mode the outer expression uses.
                case DbSelectSpecExpression select:
                    sb.Append(builder.OpenBracket);
                    select.Select.WriteSql(sb, info, builder, SqlWriteMode.Statement);
                    sb.Append(builder.CloseBracket);
                    break;
                case ExistsExpression exists:
                    // No bracket is added here; when the operand is a subselect, its own brackets
                    // follow EXISTS.
                    sb.Append("EXISTS ");
                    WriteSql(exists.Expression, sb, info, builder, mode);
                    break;
                case LikeExpression like:
                    WriteSql(like.Expression, sb, info, builder, mode);
                    sb.Append(" LIKE ");
                    WriteSql(like.ValueExpression, sb, info, builder, mode);
                    break;
                case InExpression inExpression:
                    WriteSql(inExpression.Expression, sb, info, builder, mode);
                    sb.Append(" IN (");
                    // Items are separated by the builder's comma separator, e.g. x IN (a, b, c).
                    for (var i = 0; i < inExpression.InExpressions.Count; i++)
                    {
                        if (i > 0)
                            sb.Append(builder.CommaSeparator);
                        WriteSql(inExpression.InExpressions[i], sb, info, builder, mode);
                    }
                    sb.Append(')');
                    break;
                case MethodExpression method when method.MethodName == "Internal.FormatDateTime" && method.Arguments.Count == 2:
                    sb.Append(builder.WeltadorDateTimeFormatFunction).Append('(');
                    WriteSql(method.Arguments[0], sb, info, builder, mode);
                    sb.Append(builder.CommaSeparator);
                    WriteSql(method.Arguments[1], sb, info, builder, mode);
                    sb.Append(')');
                    break;
                case ConstantExpression constant:
                    // A DynamicValue constant is unwrapped, so the parameter carries the wrapped
                    // value and its type rather than the wrapper.
                    WriteValue(constant.Value is DynamicValue dynamicValue ? dynamicValue.Value : constant.Value, sb, info);
                    break;
                // Member access on a DynamicValue, e.g. v.Value, drops the member and writes the
                // DynamicValue expression itself; when that is a constant, the case above unwraps
                // it.
                case MemberExpression member when member.Expression != null && member.Expression.Type == typeof(DynamicValue):
                    WriteSql(member.Expression, sb, info, builder, mode);
                    break;
                case UnaryExpression unary:
                    WriteUnary(unary, sb, info, builder, mode);
                    break;
                case BinaryExpression binary:
                    WriteBinary(binary, sb, info, builder, mode);
                    break;
                case ConditionalExpression conditional:
                    // No brackets are written around the CASE; an enclosing binary node supplies
                    // the grouping.
                    sb.Append("CASE WHEN ");
                    WriteSql(conditional.Test, sb, info, builder, mode);
                    sb.Append(" THEN ");
                    WriteSql(conditional.IfTrue, sb, info, builder, mode);
                    sb.Append(" ELSE ");
                    WriteSql(conditional.IfFalse, sb, info, builder, mode);
                    sb.Append(" END");
                    break;
                default:
                    throw new NotSupportedException($"Expression '{expression}' can not be written as SQL");
            }
        }

        /// <summary>
        /// Null and booleans are written inline as NULL, 1 or 0, so only other values become
        /// parameters, typed by their runtime type.
        /// </summary>
        private static void WriteValue(object value, StringBuilder sb, IStatementInfo info)
        {
            if (value == null)
                sb.Append("NULL");
            else if (value is bool b)
                sb.Append(b ? "1" : "0");
            else
                info.WriteParameter(sb, value.GetType(), value, -1);
        }

        private static void WriteUnary(UnaryExpression unary, StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
        {
            switch (unary.NodeType)
            {
                // The brackets keep the operand whole, so NOT (a AND b) keeps its meaning.
                case ExpressionType.Not:
                    sb.Append("NOT (");
                    WriteSql(unary.Operand, sb, info, builder, mode);
                    sb.Append(')');
                    break;
                case ExpressionType.Negate:
                    sb.Append("-(");
                    WriteSql(unary.Operand, sb, info, builder, mode);
                    sb.Append(')');
                    break;
                // Conversions leave no mark in the SQL: only the operand is written.
                case ExpressionType.Convert:
                    WriteSql(unary.Operand, sb, info, builder, mode);
                    break;
                default:
                    throw new NotSupportedException($"Expression '{unary}' can not be written as SQL");
            }
        }

        /// <summary>
        /// Matches both a null constant and a constant DynamicValue that holds null.
        /// </summary>
        private static bool IsNull(Expression expression)
            => expression is ConstantExpression constant && (constant.Value == null || constant.Value is DynamicValue value && value.Value == null);

        private static void WriteBinary(BinaryExpression binary, StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
        {
            // Either order counts: x == null and null == x both give x IS NULL. When both sides
            // are null, the right side is written, which gives NULL IS NULL.
            if ((binary.NodeType == ExpressionType.Equal || binary.NodeType == ExpressionType.NotEqual) && (IsNull(binary.Left) || IsNull(binary.Right)))
            {
                WriteSql(IsNull(binary.Left) ? binary.Right : binary.Left, sb, info, builder, mode);
                sb.Append(binary.NodeType == ExpressionType.Equal ? " IS NULL" : " IS NOT NULL");
                return;
            }

            string op;
            switch (binary.NodeType)
            {
                case ExpressionType.Equal: op = " = "; break;
                case ExpressionType.NotEqual: op = " <> "; break;
                case ExpressionType.LessThan: op = " < "; break;
                case ExpressionType.LessThanOrEqual: op = " <= "; break;
                case ExpressionType.GreaterThan: op = " > "; break;
                case ExpressionType.GreaterThanOrEqual: op = " >= "; break;
                case ExpressionType.AndAlso: op = builder.AndOperand; break;
                case ExpressionType.OrElse: op = " OR "; break;
                // Only a string constant on either side switches + to the builder's concatenation
                // operator, e.g. Name + "x"; in every other case the arithmetic + is used.
                case ExpressionType.Add: op = IsText(binary.Left) || IsText(binary.Right) ? " " + builder.ConcatOperator + " " : " + "; break;
                case ExpressionType.Subtract: op = " - "; break;
                case ExpressionType.Multiply: op = " * "; break;
                case ExpressionType.Divide: op = " / "; break;
                case ExpressionType.Modulo: op = " % "; break;
                default:
                    throw new NotSupportedException($"Expression '{binary}' can not be written as SQL");
            }

            // Every binary node is bracketed, so the nesting of the tree fixes the order of
            // evaluation: Multiply(Add(a, b), c) becomes ((a + b) * c).
            sb.Append('(');
            WriteSql(binary.Left, sb, info, builder, mode);
            sb.Append(op);
            WriteSql(binary.Right, sb, info, builder, mode);
            sb.Append(')');
        }

        /// <summary>
        /// Only constants are inspected; a text column on its own does not count as text here.
        /// </summary>
        private static bool IsText(Expression expression)
            => expression is ConstantExpression constant && (constant.Value is string || constant.Value is DynamicValue value && value.Value is string);
    }
}
