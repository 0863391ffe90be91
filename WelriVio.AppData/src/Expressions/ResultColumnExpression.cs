/*
 * A select-list node that wraps an expression and an optional alias. Its Type follows the wrapped
 * expression, and Accept sends it to the visitor's result-column method. Update returns the same
 * instance when nothing changed, so visitors can spot unchanged subtrees by reference.
 */
using System;
using System.Linq.Expressions;

namespace WelriVio.AppData.Expressions
{
    /// <summary>
    /// One selected column of a query, with an optional alias.
    /// </summary>
    public sealed class ResultColumnExpression : WeltadorExpression
    {
        public override WeltadorExpressionType WeltadorNodeType => WeltadorExpressionType.ResultColumn;

        public override Type Type => ResultColumn.Type;

        public Expression ResultColumn { get; }

        public string Alias { get; }

        internal ResultColumnExpression(Expression resultColumn, string alias)
        {
            ResultColumn = resultColumn ?? throw new ArgumentNullException(nameof(resultColumn));
            Alias = alias;
        }

        protected override Expression Accept(WeltadorExpressionVisitor visitor) => visitor.VisitResultColumnExpression(this);

        /// <summary>
        /// An alias "Total" gives "expr AS Total", and a null alias gives only the expression text.
        /// </summary>
        public override string ToString() => ResultColumn + (Alias == null ? string.Empty : " AS " + Alias);

        public ResultColumnExpression Update(Expression resultColumn, string alias)
        {
            // The expression is compared by reference and the alias by string equality.
            if (resultColumn == ResultColumn && alias == Alias)
                return this;

            return new ResultColumnExpression(resultColumn, alias);
        }
    }
}
