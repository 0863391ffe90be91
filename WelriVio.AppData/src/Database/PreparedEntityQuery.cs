/*
 * Builds the select spec from an entity query in one pass of the constructor. A query scope maps
 * alias t0 to the entity's table, and each requested attribute, the combined filter and each sort
 * are resolved through that scope into columns. Select columns are aliased c0, c1 and onward, and
 * QueryColumns records for each column the reference, the member and the select index needed to
 * read results back. UsedEntities collects the entity and every entity reached through the
 * reference of a selected column.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WelriVio.AppData.Database.Expressions;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Expressions;
using WelriVio.Database;
using WelriVio.Metadata;

namespace WelriVio.AppData.Database
{
    /// <summary>
    /// An entity query turned into a database select over the entity's table (alias t0), joined
    /// to the tables its references lead to. Filters of the data source and the query are ANDed;
    /// with paging, Skip and Take become offset and limit.
    /// </summary>
    internal sealed class PreparedEntityQuery
    {
        private const string EntityAlias = "t0";

        public EntityQuery Query { get; }
        public string ProjectionName { get; }
        public ISelectSpec SelectSpec { get; }
        public IReadOnlyList<EntityQueryColumn> QueryColumns { get; }
        public IEnumerable<string> UsedEntities { get; }

        public PreparedEntityQuery(EntityQuery query, ExecutionContext context, bool paged)
        {
            Query = query;
            var dataSource = query.DataSource;
            var metadata = dataSource.Metadata;
            ProjectionName = dataSource.ProjectionName;

            var scope = new QueryScope(ProjectionName, dataSource.EntityName, metadata);
            scope.AddAlias(EntityAlias, dataSource.Table);
            scope.EntityQueryAlias = EntityAlias;

            var usedEntities = new HashSet<string> { dataSource.EntityName };
            var queryColumns = new List<EntityQueryColumn>();
            var selectColumns = new List<ISelectColumnSpec>();
            // Without SelectAttributes, every data member of the table is selected.
            var attributes = query.SelectAttributes ?? dataSource.Table.DataMembers.Select(x => x.PropertyName).ToArray();
            foreach (var attributeName in attributes)
            {
                var attribute = AttributePathInfo.Get(metadata, ProjectionName, dataSource.EntityName, attributeName);
                var column = attribute == null ? null : scope.GetColumnSpec(attribute);
                // Attributes that do not resolve to a column are skipped silently, so the select
                // list can be shorter than the list that was asked for.
                if (column == null)
                    continue;

                if (attribute.RefName != null)
                    usedEntities.Add(metadata.FindReference(ProjectionName, dataSource.EntityName, attribute.RefName).Target);

                // The index is taken before the column is added, so indices stay dense: with A, an
                // unknown X, then B, A is c0 at index 0 and B is c1 at index 1.
                queryColumns.Add(new EntityQueryColumn(attribute.RefName, attribute.Member, selectColumns.Count));
                selectColumns.Add(ColumnSpec.Create(column.ColumnName, column.TableAlias, "c" + selectColumns.Count));
            }

            var where = GetWhere(query, context);
            IEnumerable<IWhereElement> whereElements = null;
            if (where != null)
                whereElements = new[] { WhereElement.Create(EOperand.None, SqlExpression.Create(QueryRetargeter.Rewrite(where, scope))) };

            var sorts = new List<ISortColumnSpec>();
            foreach (var sort in query.Sorts)
            {
                var attribute = AttributePathInfo.Get(metadata, ProjectionName, dataSource.EntityName, sort.AttributeName);
                var column = attribute == null ? null : scope.GetColumnSpec(attribute);
                if (column != null)
                    sorts.Add(ColumnSpec.Create(column.ColumnName, sort.SortOrder, column.TableAlias));
            }

            IOrderBy orderBy = null;
            // Paging applies only when paged is set and Skip or Take is given; a missing Skip or a
            // missing Take passes 0. Without paging, Skip and Take are not used here.
            if (paged && (query.Skip.HasValue || query.Take.HasValue))
                orderBy = OrderBy.Create(sorts, query.Skip ?? 0, query.Take ?? 0);
            else if (sorts.Count > 0)
                orderBy = OrderBy.Create(sorts);

            QueryColumns = queryColumns;
            UsedEntities = usedEntities;
            // Implicit joins are read from the scope only after the columns, the filter and the
            // sorts have been resolved against it.
            SelectSpec = SqlSpec.CreateSelect(selectColumns, TableSpec.Create(dataSource.Table.TableName, EntityAlias),
                scope.GetImplicitJoins(), whereElements, null, orderBy);
        }

        private static Expression GetWhere(EntityQuery query, ExecutionContext context)
        {
            var where = query.DataSource.ToQueryExpression(EntityAlias).Where;
            if (where != null && context != null)
                where = ValueReplacer.Rewrite(where, context, path => !path.StartsWith(EntityAlias + "."));

            var filter = query.GetWhereExpression()?.ToExpression(query.DataSource);
            // The entity set filter comes first: with both filters the result is setFilter AndAlso
            // queryFilter; with neither, null is returned and no WHERE is written.
            if (filter != null)
                where = where == null ? filter : Expression.AndAlso(where, filter);

            return where;
        }
    }
}
