/*
 * A visitor that replaces each VarAccessExpression with a static call of GetValue, taking the
 * given parameter and the property path. A compiled expression therefore reads variables at run
 * time from whatever provider is passed as that parameter.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace WelriVio.AppData.Expressions
{
    /// <summary>
    /// Replaces each variable access in a text expression with a read from the string value
    /// provider; an unknown path reads as null.
    /// </summary>
    internal sealed class StringValueProviderReplacer : WeltadorExpressionVisitor
    {
        /// <summary>
        /// GetDeclaredMethod finds the private static GetValue by name through reflection, once per
        /// type.
        /// </summary>
        private static readonly MethodInfo GetValueMethod = typeof(StringValueProviderReplacer).GetTypeInfo().GetDeclaredMethod(nameof(GetValue));

        private readonly ParameterExpression _valueProviderParam;

        public static Expression Rewrite(Expression expression, ParameterExpression valueProviderParam)
        {
            return new StringValueProviderReplacer(valueProviderParam).Visit(expression);
        }

        private StringValueProviderReplacer(ParameterExpression valueProviderParam)
        {
            _valueProviderParam = valueProviderParam;
        }

        protected internal override Expression VisitVarAccessExpression(VarAccessExpression exp)
        {
            return Expression.Call(GetValueMethod, _valueProviderParam, Expression.Constant(exp.PropertyPath));
        }

        private static DynamicValue GetValue(IStringExpressionValueProvider valueProvider, string propertyPath)
        {
            // A null provider and a failed lookup both give DynamicValue(null), so a missing
            // variable never throws here.
            if (valueProvider != null && valueProvider.TryGetValue(propertyPath, out var result))
                return new DynamicValue(result);

            return new DynamicValue(null);
        }
    }
}
