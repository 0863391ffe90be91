/*
 * Turns each variable read in an expression tree into a call to GetValue with the run-time value
 * provider and the variable's property path. A variable the provider cannot resolve, or any read
 * with a null provider, yields a DynamicValue holding null instead of failing. Method calls, by
 * contrast, throw.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace WelriVio.AppData.Expressions
{
    internal sealed class ValueProviderReplacer : WeltadorExpressionVisitor
    {
        /// <summary>
        /// The method is found by name among the declared methods, so adding another GetValue
        /// overload would make this lookup ambiguous.
        /// </summary>
        private static readonly MethodInfo GetValueMethod = typeof(ValueProviderReplacer).GetTypeInfo().GetDeclaredMethod(nameof(GetValue));

        private readonly ParameterExpression _valueProviderParam;

        public static Expression Rewrite(Expression expression, ParameterExpression valueProviderParam)
        {
            return new ValueProviderReplacer(valueProviderParam).Visit(expression);
        }

        private ValueProviderReplacer(ParameterExpression valueProviderParam)
        {
            _valueProviderParam = valueProviderParam;
        }

        protected internal override Expression VisitVarAccessExpression(VarAccessExpression exp)
        {
            return Expression.Call(GetValueMethod, _valueProviderParam, Expression.Constant(exp.PropertyPath));
        }

        private static DynamicValue GetValue(IExpressionValueProvider valueProvider, string propertyPath)
        {
            object result;
            if (valueProvider != null && valueProvider.TryGetValue(propertyPath, out result))
            {
                return new DynamicValue(result);
            }

            return new DynamicValue(null);
        }

        protected override Expression VisitUnary(UnaryExpression node)
        {
            Expression operand = this.Visit(node.Operand);

            // Same rule as in MethodCallReplacer: a plain Convert that, after rewriting, would
            // convert a value to its own type is dropped.
            if (node.NodeType == ExpressionType.Convert && node.Type == operand.Type && node.Method == null)
            {
                return operand;
            }

            return node.Update(operand);
        }
    }
}
