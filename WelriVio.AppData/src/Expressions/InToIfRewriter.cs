/*
 * Replaces each InExpression with nested OrElse equality tests and leaves all other nodes to the
 * base visitor.
 */
using WelriVio.Utility;
using System.Linq.Expressions;

namespace WelriVio.AppData.Expressions
{
    internal sealed class InToIfRewriter : WeltadorExpressionVisitor
    {
        public static Expression Rewrite(Expression expression)
        {
            return new InToIfRewriter().Visit(expression);
        }

        protected internal override Expression VisitInExpression(InExpression exp)
        {
            Expression left = this.Visit(exp.Expression);
            Expression result = null;

            // Walking the candidates backwards builds a right-nested chain. For x in (a, b, c) the
            // result is x == a OrElse (x == b OrElse x == c), so the tests run in list order and
            // stop at the first match.
            foreach (Expression item in exp.InExpressions.Reverse())
            {
                // Each candidate is converted to the tested value's type when needed, so that
                // Equal gets matching operand types. The same left node is reused in every
                // comparison.
                Expression right = WeltadorExpressionVisitor.ConvertIfNeeded(this.Visit(item), left.Type);
                Expression condition = Expression.MakeBinary(ExpressionType.Equal, left, right);

                if (result == null)
                {
                    result = condition;
                }
                else
                {
                    result = Expression.OrElse(condition, result);
                }
            }

            return result;
        }
    }
}
