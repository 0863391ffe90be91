/*
 * Builds the select in the order the scope needs. The from alias comes first, then each explicit
 * join, whose alias is registered before its ON expression is rewritten. The WHERE, the result
 * columns and the sorts follow, and last the implicit joins the scope has collected. Unknown
 * entities, and sorts that are not plain columns, throw InvalidMetadataException.
 */
using System.Collections.Generic;
using System.Linq;
using WelriVio.AppData.Database.Expressions;
using WelriVio.AppData.Expressions;
using WelriVio.Database;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;

namespace WelriVio.AppData.Database
{
    /// <summary>
    /// Turns a query expression into a database select, resolving its aliases and attribute
    /// paths in the given scope.
    /// </summary>
    internal static class QuerySelectSpec
    {
        public static ISelectSpec Create(QueryExpression query, QueryScope scope)
        {
            var fromTable = GetTable(scope, query.From.Entity);
            // Without an alias, the from table is named q.
            var fromAlias = query.From.Alias ?? "q";
            scope.AddAlias(fromAlias, fromTable);

            var joins = new List<IJoinSpec>();
            foreach (var join in query.Joins)
            {
                var table = GetTable(scope, join.Entity);
                // Registering first lets the ON expression refer to this join's alias and to
                // earlier ones; the aliases of later joins are not yet registered.
                scope.AddAlias(join.Alias, table);
                var on = SqlExpression.Create(QueryRetargeter.Rewrite(join.On, scope));
                // Every join type other than Left becomes an inner join.
                var joinType = join.JoinType == CpiJoinType.Left ? EJoinType.LeftOuter : EJoinType.Inner;
                joins.Add(JoinSpec.Create(joinType, TableSpec.Create(table.TableName, join.Alias), on));
            }

            IEnumerable<IWhereElement> where = null;
            if (query.Where != null)
                where = new[] { WhereElement.Create(EOperand.None, SqlExpression.Create(QueryRetargeter.Rewrite(query.Where, scope))) };

            var columns = query.ResultColumns
                .Select(x => ColumnSpec.Create(SqlExpression.Create(QueryRetargeter.Rewrite(x.ResultColumn, scope)), x.Alias))
                .ToArray();

            var sorts = new List<ISortColumnSpec>();
            foreach (var sort in query.Sorts)
            {
                // A sort must rewrite to a plain column; a sort on a computed expression throws.
                if (!(QueryRetargeter.Rewrite(sort.Expression, scope) is DbColumnSpecExpression column))
                    throw new InvalidMetadataException("Query '" + scope.Name + "' can only sort by attributes");
                sorts.Add(ColumnSpec.Create(column.Column.ColumnName, sort.SortOrder, column.Column.TableAlias));
            }

            var implicitJoins = scope.GetImplicitJoins();
            // Implicit joins are appended after the explicit ones, once every rewrite has run.
            if (implicitJoins != null)
                joins.AddRange(implicitJoins);

            return SqlSpec.CreateSelect(columns, TableSpec.Create(fromTable.TableName, fromAlias), joins, where, null,
                sorts.Count == 0 ? null : OrderBy.Create(sorts), query.Distinct);
        }

        private static IMetaTable GetTable(QueryScope scope, string entityName)
        {
            return scope.Metadata.GetTableForEntityName(entityName)
                ?? throw new InvalidMetadataException("Query '" + scope.Name + "' uses unknown entity '" + entityName + "'");
        }
    }
}
