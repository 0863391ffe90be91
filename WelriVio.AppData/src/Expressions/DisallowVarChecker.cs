/*
 * Rejects any expression that contains a variable-access node: the first one reached throws
 * ExpressionException with its property path, otherwise Check returns normally.
 */
using System.Linq.Expressions;

namespace WelriVio.AppData.Expressions
{
  internal sealed class DisallowVarChecker : WeltadorExpressionVisitor
  {
    public static void Check(Expression expression)
    {
      new DisallowVarChecker().Visit(expression);
    }

    protected internal override Expression VisitVarAccessExpression(VarAccessExpression exp)
    {
      throw new ExpressionException($"Failed to read expression identifier '{exp.PropertyPath}'");
    }
  }
}
