/*
 * Holds a sequence of sort columns with an offset and a limit, and writes them as an ORDER BY
 * clause followed by limit and offset in the order the SqlBuilder's LimitPlacement asks for.
 * Instances come only from Create or from subclasses, and Create returns null for a sort with no
 * usable columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelriVio.Database
{
    public class OrderBy : IOrderBy, IEnumerable<ISortColumnSpec>, IEnumerable, IWriteSql
    {
        private IEnumerable<ISortColumnSpec> m_columns = null;

        public static IOrderBy Create(IEnumerable<ISortColumnSpec> columns)
        {
            return Create(columns, 0, 0);
        }

        public static IOrderBy Create(IEnumerable<ISortColumnSpec> columns, int offset, int limit)
        {
            // A sequence holding only nulls also gives null. A mixed sequence is kept whole, nulls
            // included.
            return (columns == null || !columns.Any(x => x != null) ? null : new OrderBy(columns, offset, limit));
        }

        public int Offset
        {
            get;
            private set;
        }

        public int Limit
        {
            get;
            private set;
        }

        public IEnumerator<ISortColumnSpec> GetEnumerator()
        {
            return m_columns.GetEnumerator();
        }

        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void WriteSql(StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
        {
            // Nothing is written when the builder or the StringBuilder is null.
            if (sb != null && builder != null)
            {
                sb.Append(builder.OrderByClause);
                builder.WriteCommaSeparatedList(
                    sb,
                    info,
                    SqlWriteMode.SortColumn,
                    m_columns);

                switch (builder.LimitPlacement)
                {
                    case LimitPosition.LimitFirstAtEnd:
                        builder.WriteLimit(sb, this.Limit);
                        builder.WriteOffset(sb, this.Offset);
                        break;
                    case LimitPosition.OffsetFirstAtEnd:
                        builder.WriteOffset(sb, this.Offset);
                        builder.WriteLimit(sb, this.Limit);
                        break;
                    // For any other placement, neither limit nor offset is written in this clause.
                    default:
                        break;
                }
            }
        }

        protected OrderBy(IEnumerable<ISortColumnSpec> columns, int offset, int limit)
        {
            if (columns == null)
            {
                throw new ArgumentNullException(nameof(columns));
            }

            // The sequence reference is stored and enumerated again each time the clause is
            // written or iterated.
            m_columns = columns;
            // Negative values are clamped, so an offset of -5 becomes 0. Both are 0 when the short
            // Create overload is used.
            this.Offset = Math.Max(offset, 0);
            this.Limit = Math.Max(limit, 0);
        }
    }
}
