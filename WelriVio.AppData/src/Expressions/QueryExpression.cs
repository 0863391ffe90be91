/*
 * Represents a whole query as one tree node: a required source, joins, an optional filter, sort
 * keys, a distinct flag and required result columns. The collections are stored through
 * ToReadOnly, and the node dispatches to VisitQueryExpression so that visitors can rebuild it
 * through Update. ToString gives a SQL-like text for reading the tree, listing the clauses in the
 * order from, joins, WHERE, ORDER BY, then SELECT.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Text;

namespace WelriVio.AppData.Expressions
{
    public sealed class QueryExpression : WeltadorExpression
    {
        public override WeltadorExpressionType WeltadorNodeType
        {
            get
            {
                return WeltadorExpressionType.Query;
            }
        }

        public FromExpression From { get; }

        /// <summary>
        /// An array of <see cref="JoinExpression"/> describing all join statements in the query.
        /// </summary>
        public ReadOnlyCollection<JoinExpression> Joins { get; }

        /// <summary>
        /// A filter expression.
        /// </summary>
        public Expression Where { get; }

        /// <summary>
        /// An array of <see cref="SortExpression"/> describing the order by statements in the query.
        /// </summary>
        public ReadOnlyCollection<SortExpression> Sorts { get; }

        /// <summary>
        /// Is distinct.
        /// </summary>
        public bool Distinct { get; }

        /// <summary>
        /// An array of <see cref="ResultColumnExpression"/> describing the results of the query.
        /// </summary>
        public ReadOnlyCollection<ResultColumnExpression> ResultColumns { get; }

        /// <summary>
        /// Constructs a new instance of <see cref="QueryExpression"/>
        /// </summary>
        internal QueryExpression(FromExpression from, System.Collections.Generic.IEnumerable<JoinExpression> joins, Expression where, System.Collections.Generic.IEnumerable<SortExpression> sorts, bool distinct, System.Collections.Generic.IEnumerable<ResultColumnExpression> resultColumns)
        {
            // Only from and resultColumns are checked for null here. where may be null, and
            // ToString then leaves out the WHERE clause.
            if (from == null)
            {
                throw new ArgumentNullException(nameof(from));
            }

            if (resultColumns == null)
            {
                throw new ArgumentNullException(nameof(resultColumns));
            }

            this.From = from;
            this.Joins = ToReadOnly(joins);
            this.Where = where;
            this.Sorts = ToReadOnly(sorts);
            this.Distinct = distinct;
            this.ResultColumns = ToReadOnly(resultColumns);
        }

        protected override Expression Accept(WeltadorExpressionVisitor visitor)
        {
            return visitor.VisitQueryExpression(this);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();

            // The from part and each join get their own line, with joins indented by one space.
            // WHERE also ends its line, but ORDER BY runs straight into SELECT.
            sb.AppendLine(From.ToString());

            foreach (var join in Joins)
            {
                sb.AppendLine(" " + join.ToString());
            }

            if (Where != null)
            {
                sb.Append(" WHERE ");
                sb.AppendLine(Where.ToString());
            }

            if (Sorts.Count > 0)
            {
                sb.Append(" ORDER BY ");
                // The separator goes before every item after the first, so no trailing comma
                // appears.
                for (int i = 0; i < Sorts.Count; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(", ");
                    }

                    sb.Append(Sorts[i]);
                }
            }

            // Example: with sorts a and b, Distinct set and one column c, the text ends in " ORDER
            // BY a, b SELECT DISTINCT c", each part being that element's own ToString.
            sb.Append(" SELECT ");

            if (Distinct)
            {
                sb.Append("DISTINCT ");
            }

            for (int i = 0; i < ResultColumns.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(", ");
                }

                sb.Append(ResultColumns[i]);
            }

            return sb.ToString();
        }

        public Expression Update(FromExpression from, System.Collections.Generic.IEnumerable<JoinExpression> joins, Expression where, System.Collections.Generic.IEnumerable<SortExpression> sorts, bool distinct, System.Collections.Generic.IEnumerable<ResultColumnExpression> resultColumns)
        {
            // Distinct is compared by value and the other five parts by reference. Passing the
            // same elements in a new collection still builds a new node, which runs the
            // constructor checks again.
            if (this.From == from && this.Joins == joins && this.Sorts == sorts && this.Where == where && this.Distinct == distinct && this.ResultColumns == resultColumns)
            {
                return this;
            }

            return new QueryExpression(from, joins, where, sorts, distinct, resultColumns);
        }
    }
}
