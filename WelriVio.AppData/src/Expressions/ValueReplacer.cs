/*
 * Rewrites an expression tree, replacing variable accesses with constants supplied by a value
 * provider. Rewrite builds a one-off visitor and visits the whole tree. Each VarAccessExpression
 * whose path passes the optional filter and is known to the provider becomes a constant
 * DynamicValue, and the others stay unchanged. VisitUnary then drops Convert nodes that the
 * substitution made redundant.
 */
using System;
using System.Linq.Expressions;

namespace WelriVio.AppData.Expressions
{
    public sealed class ValueReplacer : WeltadorExpressionVisitor
    {
        readonly IExpressionValueProvider _valueProvider;
        readonly Func<string, bool> _shouldReplace;

        public static Expression Rewrite(Expression expression, IExpressionValueProvider valueProvider)
        {
            return Rewrite(expression, valueProvider, null);
        }

        public static Expression Rewrite(Expression expression, IExpressionValueProvider valueProvider, Func<string, bool> shouldReplace)
        {
            if (expression == null) throw new ArgumentNullException(nameof(expression));
            if (valueProvider == null) throw new ArgumentNullException(nameof(valueProvider));

            return new ValueReplacer(valueProvider, shouldReplace).Visit(expression);
        }

        ValueReplacer(IExpressionValueProvider valueProvider, Func<string, bool> shouldReplace)
        {
            _valueProvider = valueProvider;
            _shouldReplace = shouldReplace;
        }

        protected internal override Expression VisitVarAccessExpression(VarAccessExpression exp)
        {
            // A null filter makes every path a candidate for replacement.
            if (_shouldReplace == null || _shouldReplace(exp.PropertyPath))
            {
                object value;
                if (_valueProvider.TryGetValue(exp.PropertyPath, out value))
                {
                    // Wrapping the value keeps the node type DynamicValue, the same type as the
                    // VarAccessExpression being replaced, so the parent nodes still accept it.
                    return Expression.Constant(new DynamicValue(value));
                }
            }

            return exp;
        }

        protected override Expression VisitUnary(UnaryExpression node)
        {
            var o = Visit(node.Operand);

            // A Convert to the type the operand already has, with no custom method, does nothing,
            // so the operand is returned directly. Otherwise Update rebuilds the node with the
            // visited operand, returning the same node when the operand is unchanged.
            if (node.NodeType == ExpressionType.Convert &&
                node.Type == o.Type &&
                node.Method == null)
            {
                return o;
            }

            return node.Update(o);
        }
    }
}
