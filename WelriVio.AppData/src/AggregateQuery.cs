/*
 * Describes an aggregate, such as a count, computed over the rows of an entity query, together
 * with the expression the aggregate applies to. The query-based constructors copy the given query
 * with Clone, so later edits to the caller's query do not reach this object. The data-source
 * constructor builds a fresh query instead. Prepare wraps the object in a PreparedAggregateQuery.
 */
using System;
using System.Linq.Expressions;
using WelriVio.AppData.Database;
using WelriVio.AppData.Expressions;

namespace WelriVio.AppData
{
    public sealed class AggregateQuery
    {
        public EntityQuery From { get; }
        public AggregateType AggregateType { get; set; }
        public Expression AggregateExpression { get; set; }

        /// <summary>
        /// This is a count aggregate, which means that it will count all the rows the query as defined by From will return.
        /// </summary>
        /// <param name="query">The basis of the count.</param>
        /// <see cref="EntityQuery"/>
        public static AggregateQuery CreateCount(EntityQuery query)
        {
            // The cast selects the Expression overload, which accepts null; the string overload
            // would throw ArgumentNullException for a null attribute name.
            return new AggregateQuery(query, AggregateType.Count, (Expression)null);
        }

        public AggregateQuery(EntityQuery query, AggregateType aggregateType, string attributeName)
        {
            if(query == null)
                throw new ArgumentNullException("query");

            if(attributeName == null)
                throw new ArgumentNullException("attributeName");

            this.From = query.Clone();
            AggregateType = aggregateType;
            // The attribute name is turned into a variable-access expression, so both constructors
            // end up storing an Expression.
            this.AggregateExpression = WeltadorExpression.VarAccess(attributeName);
        }

        public AggregateQuery(EntityQuery query, AggregateType aggregateType, Expression aggregateExpression)
        {
            if(query == null)
                throw new ArgumentNullException("query");

            this.From = query.Clone();
            AggregateType = aggregateType;
            this.AggregateExpression = aggregateExpression;
        }

        public AggregateQuery(EntityDataSource dataSource, AggregateType aggregateType, Expression aggregateExpression)
        {
            if(dataSource == null)
                throw new ArgumentNullException(nameof(dataSource));

            // No existing query is copied here; a new query is built over the data source.
            From = new EntityQuery(dataSource);
            AggregateType = aggregateType;
            AggregateExpression = aggregateExpression;
        }

        internal PreparedAggregateQuery Prepare()
        {
            return new PreparedAggregateQuery(this);
        }

        public AggregateQuery Clone()
        {
            // Passing From through the query constructor clones it again, so the copy owns its own
            // query while sharing the same expression object.
            return new AggregateQuery(From, AggregateType, AggregateExpression);
        }
    }
}
