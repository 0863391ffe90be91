/*
 * Turns variable accesses in an expression tree into attribute-access nodes wherever the path
 * resolves to an attribute of the data source's entity and projection. If an alias is given, its
 * prefix is stripped from each path before the lookup. Paths that don't resolve are left
 * unchanged. A nested query that declares the same alias is rewritten again with no alias.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace WelriVio.AppData.Expressions
{
  internal sealed class AttributeFindAndReplacer : WeltadorExpressionVisitor
  {
    public static Expression Rewrite(Expression expression, EntityDataSource dataSource, string alias)
    {
      if (expression == null)
        throw new ArgumentNullException(nameof(expression));

      if (dataSource == null)
        throw new ArgumentNullException(nameof(dataSource));

      return new AttributeFindAndReplacer(dataSource, alias).Visit(expression);
    }

    private readonly EntityDataSource _dataSource;
    private readonly string _alias;
    private readonly string _aliasPrefix;

    private AttributeFindAndReplacer(EntityDataSource dataSource, string alias)
    {
      _dataSource = dataSource;
      _alias = alias;
      // The prefix includes the dot, so alias "c" gives "c.", and "c.Name" is looked up as "Name";
      // a null alias turns stripping off.
      _aliasPrefix = alias == null ? null : alias + ".";
    }

    protected internal override Expression VisitVarAccessExpression(VarAccessExpression exp)
    {
      var path = exp.PropertyPath;

      if (_aliasPrefix != null && path.StartsWith(_aliasPrefix))
        path = path.Substring(_aliasPrefix.Length);

      // A null result means the path is not an attribute, so the call falls through to base and
      // returns the variable access unchanged.
      var apath = Metadata.AttributePathInfo.Get(_dataSource.Metadata, _dataSource.ProjectionName, _dataSource.EntityName, path);

      if ((object)apath != null)
        return WeltadorExpression.AttributeAccess(apath);

      return base.VisitVarAccessExpression(exp);
    }

    protected internal override Expression VisitQueryExpression(QueryExpression exp)
    {
      // Inside a query whose From or Joins reuse the alias, rewriting runs with a null alias, so
      // prefixed paths there are looked up whole.
      if (_alias != null && (exp.From.Alias == _alias || exp.Joins?.Any(x => x.Alias == _alias) == true))
        return Rewrite(exp, _dataSource, null);

      return base.VisitQueryExpression(exp);
    }
  }
}
