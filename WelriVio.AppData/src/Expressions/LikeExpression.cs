/*
 * Represents, as a bool-typed tree node, a LIKE comparison between an expression and a pattern
 * expression. It provides visitor dispatch, a text form and an Update that builds a new node only
 * on change.
 */
using System;
using System.Linq.Expressions;

namespace WelriVio.AppData.Expressions
{
    public sealed class LikeExpression : WeltadorExpression
    {
        public override WeltadorExpressionType WeltadorNodeType
        {
            get
            {
                return WeltadorExpressionType.Like;
            }
        }

        public override Type Type
        {
            get
            {
                return typeof(bool);
            }
        }

        public Expression Expression { get; }

        public Expression ValueExpression { get; }

        internal LikeExpression(Expression expression, Expression valueExpression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }

            // Both operands are required, so a node built here or through Update never lacks a
            // side.
            if (valueExpression == null)
            {
                throw new ArgumentNullException(nameof(valueExpression));
            }

            this.Expression = expression;
            this.ValueExpression = valueExpression;
        }

        protected override Expression Accept(WeltadorExpressionVisitor visitor)
        {
            return visitor.VisitLikeExpression(this);
        }

        public override string ToString()
        {
            // Renders as left LIKE right, using each operand's own ToString.
            return this.Expression?.ToString() + " LIKE " + this.ValueExpression?.ToString();
        }

        public LikeExpression Update(Expression expression, Expression valueExpression)
        {
            // Both operands are compared by reference. When either has changed, a new node is
            // built and this one stays untouched.
            if (expression == this.Expression
                && valueExpression == this.ValueExpression)
            {
                return this;
            }
            return new LikeExpression(expression, valueExpression);
        }
    }
}
