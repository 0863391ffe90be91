/*
 * Rewrites an expression tree so that it refers to database columns resolved through a query
 * scope. Rewrite is the only entry point: it checks both arguments, builds a visitor that holds
 * the scope and visits the tree. Variable and attribute accesses become column specs, and nested
 * queries become select specs built with a child of the current scope.
 */
using System;
using System.Linq.Expressions;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Expressions;
using WelriVio.Database;
using WelriVio.Metadata;

namespace WelriVio.AppData.Database.Expressions
{
    internal sealed class QueryRetargeter : WeltadorExpressionVisitor
    {
        private readonly QueryScope _scope;

        private QueryRetargeter(QueryScope scope)
        {
            _scope = scope;
        }

        public static Expression Rewrite(Expression expression, QueryScope scope)
        {
            if (expression == null)
                throw new ArgumentNullException("expression");
            if (scope == null)
                throw new ArgumentNullException("scope");

            QueryRetargeter visitor = new QueryRetargeter(scope);
            return visitor.Visit(expression);
        }

        protected internal override Expression VisitVarAccessExpression(VarAccessExpression exp)
        {
            // The path is looked up in the scope. An unresolved path throws
            // InvalidMetadataException naming the query and the path, so no unresolved access
            // survives the rewrite.
            ISelectColumnSpec column = _scope.GetColumnSpec(exp.PropertyPath);
            if (column == null)
            {
                throw new InvalidMetadataException("Query '" + _scope.Name +
                    "' failed to resolve attribute '" + exp.PropertyPath + "'");
            }

            return WeltadorExpression.DbColumnSpec(column);
        }

        protected internal override Expression VisitAttributeAccessExpression(AttributeAccessExpression exp)
        {
            // Same resolution as for variables, but the lookup takes the attribute object, and the
            // error message reports its Path.
            ISelectColumnSpec column = _scope.GetColumnSpec(exp.Attribute);
            if (column == null)
            {
                throw new InvalidMetadataException("Query '" + _scope.Name +
                    "' failed to resolve attribute '" + exp.Attribute.Path + "'");
            }

            return WeltadorExpression.DbColumnSpec(column);
        }

        protected internal override Expression VisitQueryExpression(QueryExpression exp)
        {
            // The nested query is built with a child of the current scope rather than the current
            // scope itself.
            return WeltadorExpression.DbSelectSpec(QuerySelectSpec.Create(exp, _scope.CreateChild()));
        }
    }
}
