/*
 * Rewrites attribute-access nodes of an aggregate expression into database column references taken
 * from a prepared select spec. Each attribute is matched to an entity query column by reference
 * name and property name, and that column's SelectIndex picks the spec column. Without an outer
 * alias, the reference keeps the spec column's own name and table alias. With one, it uses the
 * column's output name under that alias, for use over a wrapping subquery.
 */
namespace WelriVio.AppData.Database.Expressions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using WelriVio.AppData.Expressions;
    using WelriVio.Database;

    internal sealed class AggregateColumnRetargeter : WeltadorExpressionVisitor
    {
        private readonly IReadOnlyList<EntityQueryColumn> _queryColumns;
        private readonly IReadOnlyList<ISelectColumnSpec> _columns;
        private readonly string _aggregateTableAlias;

        public static Expression Retarget(Expression expression, IReadOnlyList<EntityQueryColumn> queryColumns, ISelectSpec spec, string aggregateTableAlias)
        {
            return new AggregateColumnRetargeter(queryColumns, spec, aggregateTableAlias).Visit(expression);
        }

        private AggregateColumnRetargeter(IReadOnlyList<EntityQueryColumn> queryColumns, ISelectSpec spec, string aggregateTableAlias)
        {
            _queryColumns = queryColumns;
            // The spec columns are copied into an indexable list so that a query column's
            // SelectIndex can address them directly.
            _columns = spec.Columns.ToArray();
            _aggregateTableAlias = aggregateTableAlias;
        }

        protected internal override Expression VisitAttributeAccessExpression(AttributeAccessExpression exp)
        {
            var queryColumn = _queryColumns.First(x => x.RefName == exp.Attribute.RefName && x.Member.PropertyName == exp.Attribute.AttributeName);
            if (queryColumn != null)
            {
                var expression = _columns[queryColumn.SelectIndex];
                if (_aggregateTableAlias == null)
                {
                    return WeltadorExpression.DbColumnSpec(WelriVio.Database.ColumnSpec.CreateSelect(expression.ColumnName, expression.TableAlias));
                }
                else
                {
                    // The outer query sees the subquery's output name, so the column alias is used
                    // when one was set. The bare column name is used otherwise.
                    return WeltadorExpression.DbColumnSpec(WelriVio.Database.ColumnSpec.CreateSelect(expression.ColumnAlias ?? expression.ColumnName, _aggregateTableAlias));
                }
            }

            return base.VisitAttributeAccessExpression(exp);
        }
    }
}
