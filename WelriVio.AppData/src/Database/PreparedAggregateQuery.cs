/*
 * Turns an aggregate query into a single SQL select that computes one aggregate column. The
 * constructor clones the query and finds the attributes the aggregate expression uses. It prepares
 * an entity query selecting just those attributes. Then it retargets the expression onto that
 * query's columns. Without paging, the aggregate runs directly over the entity query's tables and
 * filters. With paging, the entity query becomes a derived table so that only the page's rows are
 * aggregated.
 */
namespace WelriVio.AppData.Database
{
    using System.Linq;
    using System.Linq.Expressions;
    using WelriVio.AppData.Database.Expressions;
    using WelriVio.AppData.Expressions;
    using WelriVio.Database;

    internal class PreparedAggregateQuery
    {
        private const string AggregateTableAlias = "tA";

        public AggregateQuery Query { get; }

        public ISelectSpec SelectSpec { get; }

        public System.Collections.Generic.IEnumerable<string> UsedEntities { get; }

        public PreparedAggregateQuery(AggregateQuery query)
        {
            // The query is cloned before ToSelectSpec reads it, so later changes to the caller's
            // object do not affect the prepared spec.
            this.Query = query.Clone();
            this.SelectSpec = this.ToSelectSpec(out var usedEntities);
            this.UsedEntities = usedEntities;
        }

        private ISelectSpec ToSelectSpec(out string[] usedEntities)
        {
            // With no aggregate expression, the constant 1 is aggregated, so a Count becomes a
            // count of rows.
            var expression = this.Query.AggregateExpression ?? Expression.Constant(1);
            expression = AttributeFindAndReplacer.Rewrite(expression, this.Query.From.DataSource, null);
            var selectAttributes = AttributePathFinder.Find(expression);
            // An expression that touches no attributes, such as the constant 1, still needs
            // selected columns. The table's primary-key properties are used instead.
            selectAttributes = selectAttributes.Length == 0 ? GetDefaultSelectAttributes(this.Query.From.DataSource) : selectAttributes;

            var entityQuery = this.Query.From.Clone();
            entityQuery.SelectAttributes = selectAttributes;
            // Expand is cleared so that no expansion joins are added to the inner query being
            // aggregated.
            entityQuery.Expand = null;

            var preparedEntityQuery = new PreparedEntityQuery(entityQuery, null, false);
            var spec = preparedEntityQuery.SelectSpec;
            usedEntities = preparedEntityQuery.UsedEntities.ToArray();

            // Offset and limit both zero, or no OrderBy at all, means no paging. The aggregate
            // then reuses the entity query's from, joins, where and group by, and its ordering is
            // dropped.
            if (spec.OrderBy == null || (spec.OrderBy.Offset == 0 && spec.OrderBy.Limit == 0))
            {
                expression = AggregateColumnRetargeter.Retarget(expression, preparedEntityQuery.QueryColumns, spec, null);

                // Create aggregate query
                var aggregateSpec = SqlSpec.CreateSelect(new ISelectColumnSpec[]
                {
                    ColumnSpec.CreateAggregate(this.GetColumnFunction(), SqlExpression.Create(expression), null)
                }, spec.From, spec.Joins, spec.Where, spec.GroupBy, null);

                return aggregateSpec;
            }
            else
            {
                // Paged case: the whole entity select, with its offset and limit, is wrapped as
                // table "tA". The aggregate then reads the subquery's output columns.
                expression = AggregateColumnRetargeter.Retarget(expression, preparedEntityQuery.QueryColumns, spec, AggregateTableAlias);

                // Create aggregate query
                var aggregateSpec = SqlSpec.CreateSelect(new ISelectColumnSpec[]
                {
                    ColumnSpec.CreateAggregate(this.GetColumnFunction(), SqlExpression.Create(expression), null)
                }, TableSpec.Create(spec, AggregateTableAlias), null, null, null, null);

                return aggregateSpec;
            }
        }

        private static string[] GetDefaultSelectAttributes(EntityDataSource datasource)
        {
            return datasource.Table
                .DataMembers
                .Where(x => x.PrimaryKey)
                .Select(x => x.PropertyName)
                .ToArray();
        }

        private EColumnFunction GetColumnFunction()
        {
            switch (this.Query.AggregateType)
            {
                case AggregateType.Count:
                    return EColumnFunction.Count;
                case AggregateType.Sum:
                    return EColumnFunction.Sum;
                case AggregateType.Maximum:
                    return EColumnFunction.Max;
                case AggregateType.Minimum:
                    return EColumnFunction.Min;
                case AggregateType.Average:
                    return EColumnFunction.Avg;
                // Any aggregate type not listed falls back to Count.
                default:
                    return EColumnFunction.Count;
            }
        }
    }
}
