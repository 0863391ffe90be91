/*
 * Represents, as a bool-typed tree node, a test of whether one expression's value equals any of a
 * list of candidates. ExpressionRunner has InToIfRewriter replace it with a chain of equality
 * tests before compiling.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace WelriVio.AppData.Expressions
{
    public sealed class InExpression : WeltadorExpression
    {
        public override WeltadorExpressionType WeltadorNodeType
        {
            get
            {
                return WeltadorExpressionType.In;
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

        public ReadOnlyCollection<Expression> InExpressions { get; }

        internal InExpression(Expression expression, ReadOnlyCollection<Expression> inExpressions)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }

            if (inExpressions == null)
            {
                throw new ArgumentNullException(nameof(inExpressions));
            }
            // Rejecting an empty list means InToIfRewriter always builds at least one comparison
            // and never returns null for this node.
            if (inExpressions.Count == 0)
            {
                throw new ArgumentException(nameof(inExpressions));
            }

            this.Expression = expression;
            this.InExpressions = inExpressions;
        }

        protected override Expression Accept(WeltadorExpressionVisitor visitor)
        {
            return visitor.VisitInExpression(this);
        }

        public override string ToString()
        {
            // Renders like x in (1, 2, 3), joining each candidate's own ToString.
            return this.Expression?.ToString() + " in (" + String.Join(", ", this.InExpressions) + ")";
        }

        public InExpression Update(Expression expression, System.Collections.Generic.IEnumerable<Expression> inExpressions)
        {
            // This is a reference comparison, so a different collection with the same items still
            // builds a new node, which passes through the constructor checks again.
            if (expression == this.Expression && this.InExpressions == inExpressions)
            {
                return this;
            }
            return new InExpression(expression, ToReadOnly(inExpressions));
        }
    }
}
