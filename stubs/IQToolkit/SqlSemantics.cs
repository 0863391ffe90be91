// Stand-in part of IQToolkit's translation to SQL: the in-memory query is given the answers the SQLite query would give.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace IQToolkit.Data.Common
{
    /// <summary>
    /// Contains, StartsWith and EndsWith on text are LIKE tests, which ignore case; any other
    /// function of a null text is null instead of an error; text is ordered by code point, as the
    /// database orders it; two nullable values are equal only when neither is null, as with SQL's =
    /// (a literal null stays a null test); MIN and MAX of no rows give the default of a value type.
    /// </summary>
    public sealed class SqlSemantics : ExpressionVisitor
    {
        private static readonly string[] LikeMethods = { nameof(Contains), nameof(StartsWith), nameof(EndsWith) };
        private static readonly string[] OrderMethods = { "OrderBy", "OrderByDescending", "ThenBy", "ThenByDescending" };

        public static Expression Apply(Expression expression)
        {
            return new SqlSemantics().Visit(expression);
        }

        public static bool Contains(string text, string value)
        {
            return text != null && value != null && text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static bool StartsWith(string text, string value)
        {
            return text != null && value != null && text.StartsWith(value, StringComparison.OrdinalIgnoreCase);
        }

        public static bool EndsWith(string text, string value)
        {
            return text != null && value != null && text.EndsWith(value, StringComparison.OrdinalIgnoreCase);
        }

        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            var call = (MethodCallExpression)base.VisitMethodCall(node);
            var method = call.Method;
            if (call.Object != null && call.Object.Type == typeof(string))
            {
                if (call.Arguments.Count == 1 && call.Arguments[0].Type == typeof(string) && LikeMethods.Contains(method.Name))
                    return Expression.Call(typeof(SqlSemantics).GetRuntimeMethod(method.Name, new[] { typeof(string), typeof(string) }), call.Object, call.Arguments[0]);
                return NullIfNull(call.Object, call);
            }
            if (method.DeclaringType == typeof(Queryable) && call.Arguments.Count == 2 && OrderMethods.Contains(method.Name)
                && method.GetGenericArguments()[1] == typeof(string))
            {
                return Expression.Call(typeof(Queryable), method.Name, method.GetGenericArguments(), call.Arguments[0], call.Arguments[1],
                    Expression.Constant(StringComparer.Ordinal, typeof(IComparer<string>)));
            }
            if (method.DeclaringType == typeof(Queryable) && (method.Name == "Min" || method.Name == "Max")
                && call.Type.GetTypeInfo().IsValueType && Nullable.GetUnderlyingType(call.Type) == null)
            {
                // SQL's MIN and MAX of no rows are NULL, which the row reader reads as the type's default.
                var nullable = typeof(Nullable<>).MakeGenericType(call.Type);
                var source = call.Arguments[0];
                var sourceType = source.Type.GetGenericArguments()[0];
                var item = Expression.Parameter(sourceType, "x");
                var selector = call.Arguments.Count == 2 ? (LambdaExpression)((UnaryExpression)call.Arguments[1]).Operand : Expression.Lambda(item, item);
                var lifted = Expression.Lambda(Expression.Convert(selector.Body, nullable), selector.Parameters);
                return Expression.Coalesce(Expression.Call(typeof(Queryable), method.Name, new[] { sourceType, nullable }, source, Expression.Quote(lifted)),
                    Expression.Default(call.Type));
            }
            return call;
        }

        protected override Expression VisitBinary(BinaryExpression node)
        {
            var binary = (BinaryExpression)base.VisitBinary(node);
            if (binary.NodeType == ExpressionType.Equal && binary.Method == null && IsNullable(binary.Left) && IsNullable(binary.Right)
                && !IsNullLiteral(binary.Left) && !IsNullLiteral(binary.Right))
                return Expression.AndAlso(Expression.NotEqual(binary.Left, Expression.Constant(null, binary.Left.Type)), binary);
            return binary;
        }

        private static bool IsNullable(Expression e) => Nullable.GetUnderlyingType(e.Type) != null;

        private static bool IsNullLiteral(Expression e) => e is ConstantExpression c && c.Value == null;

        protected override Expression VisitMember(MemberExpression node)
        {
            var member = (MemberExpression)base.VisitMember(node);
            return member.Expression != null && member.Expression.Type == typeof(string) ? NullIfNull(member.Expression, member) : member;
        }

        private static Expression NullIfNull(Expression text, Expression value)
        {
            return Expression.Condition(Expression.Equal(text, Expression.Constant(null, typeof(string))), Expression.Default(value.Type), value);
        }
    }
}
