using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;

namespace WelriVio.AppData.Expressions
{
  /// <summary>Extends <see cref="ExpressionVisitor"/> with methods to handle <see cref="WeltadorExpression"/> nodes.</summary>
  public class WeltadorExpressionVisitor : ExpressionVisitor
  {
    /// <summary>Visits the children of an <see cref="AttributeAccessExpression"/>.</summary>
    /// <param name="exp">An <see cref="AttributeAccessExpression"/>.</param>
    /// <returns>The modified expression, if it or any subexpression was modified; otherwise, returns the original expression.</returns>
    protected internal virtual Expression VisitAttributeAccessExpression(AttributeAccessExpression exp)
    {
      // Attribute access is a leaf here, so the base walker stops and returns the node as is;
      // overrides that collect or reject attributes hook in at this point.
      return exp;
    }

    /// <summary>Visits the children of an <see cref="DbColumnSpecExpression"/>.</summary>
    /// <param name="exp">An <see cref="DbColumnSpecExpression"/>.</param>
    /// <returns>The modified expression, if it or any subexpression was modified; otherwise, returns the original expression.</returns>
    protected internal virtual Expression VisitDbColumnSpecExpression(DbColumnSpecExpression exp)
    {
      // A column spec is treated as a leaf and its contents are never walked, so nothing inside it
      // is rewritten or checked.
      return exp;
    }

    /// <summary>Visits the children of an <see cref="DbSelectSpecExpression"/>.</summary>
    /// <param name="exp">An <see cref="DbSelectSpecExpression"/>.</param>
    /// <returns>The modified expression, if it or any subexpression was modified; otherwise, returns the original expression.</returns>
    protected internal virtual Expression VisitDbSelectSpecExpression(DbSelectSpecExpression exp)
    {
      // A select spec is treated as a leaf and left unchanged, so overrides see it only through
      // this method.
      return exp;
    }

    /// <summary>Visits the children of an <see cref="ExistsExpression"/>.</summary>
    /// <param name="exp">An <see cref="ExistsExpression"/>.</param>
    /// <returns>The modified expression, may be the original if it or any subexpression were not modified.</returns>
    protected internal virtual Expression VisitExistsExpression(ExistsExpression exp)
    {
      // Only the inner expression is walked; the result is handed to Update, which decides whether
      // a new node is needed.
      var wr = Visit(exp.Expression);

      return exp.Update(wr);
    }

    /// <summary>Visits the children of an <see cref="FromExpression"/>.</summary>
    /// <param name="exp">A <see cref="FromExpression"/>.</param>
    /// <returns>The modified expression, may be the original if it or any subexpression were not modified.</returns>
    protected internal virtual Expression VisitFromExpression(FromExpression exp)
    {
      // A FROM node is treated as a leaf, so its alias is kept as it is and VisitQueryExpression
      // can compare against it.
      return exp;
    }

    /// <summary>Ensures there is a cast if the type is not correct.</summary>
    /// <returns>The original expression adjusted through a cast if the type is not the same.</returns>
    protected static Expression ConvertIfNeeded(Expression exp, Type type)
    {
      // When the types already match, the same instance is returned, so a walker that changes
      // nothing still gives back the original tree.
      if (exp.Type == type)
        return exp;

      // Expression.Convert throws if no conversion exists between the two types, so the caller
      // must pass a type that is reachable.
      return Expression.Convert(exp, type);
    }

    /// <summary>Visits the children of an <see cref="InExpression"/>.</summary>
    /// <param name="exp">A <see cref="InExpression"/>.</param>
    /// <returns>The modified expression, may be the original if it or any subexpression were not modified.</returns>
    protected internal virtual Expression VisitInExpression(InExpression exp)
    {
      // The tested value is walked before the list of candidates, so side-effecting overrides see
      // it first.
      var wexp = Visit(exp.Expression);
      ReadOnlyCollection<Expression> wargs = Visit(exp.InExpressions);

      return exp.Update(wexp, wargs);
    }

    /// <summary>Visits the children of an <see cref="JoinExpression"/>.</summary>
    /// <param name="exp">A <see cref="JoinExpression"/>.</param>
    /// <returns>The modified expression, may be the original if it or any subexpression were not modified.</returns>
    protected internal virtual Expression VisitJoinExpression(JoinExpression exp)
    {
      var won = Visit(exp.On);

      // Only the ON condition is walked; the join type, entity and alias are passed through
      // unchanged.
      return exp.Update(exp.JoinType, exp.Entity, exp.Alias, won);
    }

    /// <summary>Visits the children of an <see cref="LikeExpression"/>.</summary>
    /// <param name="exp">A <see cref="LikeExpression"/>.</param>
    /// <returns>The modified expression, may be the original if it or any subexpression were not modified.</returns>
    protected internal virtual Expression VisitLikeExpression(LikeExpression exp)
    {
      var wexp = Visit(exp.Expression);
      var wvalue = Visit(exp.ValueExpression);

      return exp.Update(wexp, wvalue);
    }

    /// <summary>Visits the children of an <see cref="MethodExpression"/>.</summary>
    /// <param name="exp">A <see cref="MethodExpression"/>.</param>
    /// <returns>The modified expression, may be the original if it or any subexpression were not modified.</returns>
    protected internal virtual Expression VisitMethod(MethodExpression exp)
    {
      // The method name is never visited, only its arguments, so renaming a method needs an
      // override of this method.
      ReadOnlyCollection<Expression> wargs = Visit(exp.Arguments);

      return exp.Update(exp.MethodName, wargs);
    }

    /// <summary>Visits the children of an <see cref="QueryExpression"/>.</summary>
    /// <param name="exp">A <see cref="QueryExpression"/>.</param>
    /// <returns>The modified expression, may be the original if it or any subexpression were not modified.</returns>
    protected internal virtual Expression VisitQueryExpression(QueryExpression exp)
    {
      // VisitAndConvert throws if an override returns a node of another type, because the query
      // keeps typed FROM, join, sort and result nodes.
      FromExpression wfrom = VisitAndConvert(exp.From, nameof(VisitQueryExpression));
      ReadOnlyCollection<JoinExpression> wjoins = Visit(exp.Joins, x => VisitAndConvert(x, nameof(VisitQueryExpression)));
      // Where is optional; Visit is skipped when it is null, so a query with no filter keeps a
      // null Where.
      var wwhere = exp.Where == null ? null : Visit(exp.Where);
      ReadOnlyCollection<SortExpression> wsorts = Visit(exp.Sorts, x => VisitAndConvert(x, nameof(VisitQueryExpression)));
      ReadOnlyCollection<ResultColumnExpression> wresult = Visit(exp.ResultColumns, x => VisitAndConvert(x, nameof(VisitQueryExpression)));

      // Distinct is a flag and not a node, so it is copied over unchanged.
      return exp.Update(wfrom, wjoins, wwhere, wsorts, exp.Distinct, wresult);
    }

    /// <summary>Visits the children of an <see cref="ResultColumnExpression"/>.</summary>
    /// <param name="exp">A <see cref="ResultColumnExpression"/>.</param>
    /// <returns>The modified expression, may be the original if it or any subexpression were not modified.</returns>
    protected internal virtual Expression VisitResultColumnExpression(ResultColumnExpression exp)
    {
      var wresult = Visit(exp.ResultColumn);

      return exp.Update(wresult, exp.Alias);
    }

    /// <summary>Visits the children of an <see cref="SortExpression"/>.</summary>
    /// <param name="exp">A <see cref="SortExpression"/>.</param>
    /// <returns>The modified expression, may be the original if it or any subexpression were not modified.</returns>
    protected internal virtual Expression VisitSortExpression(SortExpression exp)
    {
      var wexp = Visit(exp.Expression);

      return exp.Update(wexp, exp.SortOrder);
    }

    /// <summary>Visits the children of an <see cref="VarAccessExpression"/>.</summary>
    /// <param name="exp">An <see cref="VarAccessExpression"/>.</param>
    /// <returns>The modified expression, if it or any subexpression was modified; otherwise, returns the original expression.</returns>
    protected internal virtual Expression VisitVarAccessExpression(VarAccessExpression exp)
    {
      // A variable is a leaf in the base walker; subclasses override this to resolve it or to
      // reject it.
      return exp;
    }
  }
}
