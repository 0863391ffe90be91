/*
 * Rejects any expression that contains a method call: the first method node reached throws
 * ExpressionException naming the method, otherwise Check returns normally.
 */
using System.Linq.Expressions;

namespace WelriVio.AppData.Expressions
{
  internal sealed class DisallowMethodChecker : WeltadorExpressionVisitor
  {
    public static void Check(Expression expression)
    {
      new DisallowMethodChecker().Visit(expression);
    }

    protected internal override Expression VisitMethod(MethodExpression exp)
    {
      throw new ExpressionException($"Method call '{exp.MethodName}' is not supported here");
    }
  }
}
