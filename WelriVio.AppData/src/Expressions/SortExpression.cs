/*
 * A query ORDER BY node that holds an expression and an ESortOrder. It dispatches to the visitor's
 * sort method and, like the other nodes, rebuilds itself in Update only when one of its parts
 * differs.
 */
using System;
using System.Linq.Expressions;
using WelriVio.Database;

namespace WelriVio.AppData.Expressions
{
    /// <summary>
    /// One ORDER BY term.
    /// </summary>
    public sealed class SortExpression : WeltadorExpression
    {
        public override WeltadorExpressionType WeltadorNodeType => WeltadorExpressionType.Sort;

        /// <summary>
        /// A sort term yields no value of its own, so its type is void.
        /// </summary>
        public override Type Type => typeof(void);

        public Expression Expression { get; }

        public ESortOrder SortOrder { get; }

        internal SortExpression(Expression expression, ESortOrder sortOrder)
        {
            Expression = expression ?? throw new ArgumentNullException(nameof(expression));
            SortOrder = sortOrder;
        }

        protected override Expression Accept(WeltadorExpressionVisitor visitor) => visitor.VisitSortExpression(this);

        /// <summary>
        /// Only Descending adds " DESC". Every other order prints the bare expression.
        /// </summary>
        public override string ToString() => Expression + (SortOrder == ESortOrder.Descending ? " DESC" : string.Empty);

        public SortExpression Update(Expression expression, ESortOrder sortOrder)
        {
            if (expression == Expression && sortOrder == SortOrder)
                return this;

            return new SortExpression(expression, sortOrder);
        }
    }
}
