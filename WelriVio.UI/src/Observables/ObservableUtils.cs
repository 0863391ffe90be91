/*
 * Walks expression trees from the outermost member access inward to build either a dotted path or
 * a single property name. Both Path overloads reduce to GetPath: the one with a parameter requires
 * the chain to end at that parameter, while the parameterless one accepts whatever the chain ends
 * at. Conversion nodes are skipped throughout, so a value-type property converted to object does
 * not break the walk.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace WelriVio.UI.Observables
{
    /// <summary>
    /// Turns property expressions into binding paths, e.g. x => x.Customer.Name gives
    /// "Customer.Name", and () => Row.Name, read on this, gives "Row.Name".
    /// </summary>
    public static class ObservableUtils
    {
        public static string Path<T, P>(Expression<Func<T, P>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException(nameof(propertyExpression));
            }

            return GetPath(propertyExpression.Body, propertyExpression.Parameters[0]);
        }

        public static string Path<P>(Expression<Func<P>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException(nameof(propertyExpression));
            }

            return GetPath(propertyExpression.Body, null);
        }

        /// <summary>
        /// The name of the last property in the expression, e.g. () => this.Title gives "Title".
        /// </summary>
        public static string GetPropertyName<P>(Expression<Func<P>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException(nameof(propertyExpression));
            }

            // Only the outermost access counts: () => Row.Quantity gives "Quantity", not a path.
            var member = StripConvert(propertyExpression.Body) as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression must be a property access", nameof(propertyExpression));
            }

            return member.Member.Name;
        }

        private static string GetPath(Expression body, ParameterExpression root)
        {
            var names = new List<string>();
            var current = StripConvert(body);
            while (current is MemberExpression member)
            {
                // Inserting at the front reverses the outside-in walk; for x => x.Customer.Name
                // the loop meets Name first, then Customer, giving Customer, Name.
                names.Insert(0, member.Member.Name);
                current = StripConvert(member.Expression);
            }

            // The walk ends at the lambda's parameter, or, without one, at "this".
            if (root != null && current != root)
            {
                throw new ArgumentException("The expression must be a property path on its parameter", nameof(body));
            }

            // Reached when the body is not a member access at all, e.g. x => x, where the root
            // check passes but no name was collected.
            if (names.Count == 0)
            {
                throw new ArgumentException("The expression must be a property access", nameof(body));
            }

            return string.Join(".", names);
        }

        private static Expression StripConvert(Expression expression)
        {
            // Loops so that stacked conversions are all removed; any other unary node, such as a
            // negation, stops the strip.
            while (expression is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
            {
                expression = unary.Operand;
            }

            return expression;
        }
    }
}
