/*
 * Expression node that wraps a subquery and evaluates to bool, printed as EXISTS (...). Visitors
 * reach it through VisitExistsExpression and rebuild it through Update.
 */
using System;
using System.Linq.Expressions;

namespace WelriVio.AppData.Expressions
{
    /// <summary>
    /// True when the inner query gives at least one row.
    /// </summary>
    public sealed class ExistsExpression : WeltadorExpression
    {
        public override WeltadorExpressionType WeltadorNodeType => WeltadorExpressionType.Exists;

        public override Type Type => typeof(bool);

        public Expression Expression { get; }

        internal ExistsExpression(Expression expression)
        {
            Expression = expression ?? throw new ArgumentNullException(nameof(expression));
        }

        protected override Expression Accept(WeltadorExpressionVisitor visitor) => visitor.VisitExistsExpression(this);

        public override string ToString() => "EXISTS (" + Expression + ")";

        /// <summary>
        /// When the inner expression is the same reference, the same node is returned, so a visitor
        /// that changes nothing keeps the original tree; otherwise a new node is made.
        /// </summary>
        public ExistsExpression Update(Expression expression)
        {
            if (expression == Expression)
                return this;

            return new ExistsExpression(expression);
        }
    }
}
