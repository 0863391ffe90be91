/*
 * Collects the attribute path of every attribute-access node in an expression and returns each
 * distinct path once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace WelriVio.AppData.Expressions
{
  internal sealed class AttributePathFinder : WeltadorExpressionVisitor
  {
    public static string[] Find(Expression expression)
    {
      var apf = new AttributePathFinder();
      apf.Visit(expression);
      return apf._found.ToArray();
    }

    /// <summary>
    /// Being a HashSet, it drops repeated paths, and the returned array has no guaranteed order.
    /// </summary>
    private readonly HashSet<string> _found = new HashSet<string>();

    private AttributePathFinder()
    {
    }

    protected internal override Expression VisitAttributeAccessExpression(AttributeAccessExpression exp)
    {
      _found.Add(exp.Attribute.Path);
      return base.VisitAttributeAccessExpression(exp);
    }
  }
}
