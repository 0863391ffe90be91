/*
 * Models one JOIN clause in two forms: JoinSpec holds a list of column pairs, and
 * JoinExpressionSpec holds a single ON expression. The two Create overloads on JoinSpec choose the
 * form by the type of the third argument. Each form writes the join keyword from
 * SqlBuilder.JoinText, then the table through ITableSpec.WriteSql, then an optional ON part. Both
 * factories return null when the table is null, so WriteSql can call Table without a null check.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelriVio.Database
{
    public class JoinSpec: IJoinSpec
    {

        /// <summary>
        /// The joinColumns argument may be null or contain nulls. WriteSql then leaves the ON
        /// clause out or skips those entries.
        /// </summary>
        public static IJoinSpec Create(EJoinType joinType, ITableSpec table, IEnumerable<IJoinColumn> joinColumns)
        {
            if (table == null)
            {
                return null;
            }
            return new JoinSpec(joinType, table, joinColumns);
        }

        public static IJoinSpec Create(EJoinType joinType, ITableSpec table, ISqlExpression onExpression)
        {
            if (table == null)
            {
                return null;
            }
            return new JoinExpressionSpec(joinType, table, onExpression);
        }

        public EJoinType JoinType
        {
            get;
            private set;
        }
        public ITableSpec Table
        {
            get;
            private set;
        }
        public IEnumerable<IJoinColumn> JoinColumns
        {
            get;
            private set;
        }

        #region IWriteSql implementation

        public void WriteSql(StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
        {
            if (sb != null && builder != null)
            {
                // JoinText returns an empty string for join types it does not map, so only the
                // table would be written for them.
                sb.Append(builder.JoinText(JoinType));
                Table.WriteSql(sb, info, builder, mode);
                if (JoinColumns != null)
                {
                    // The ON keyword is written only if at least one non-null pair exists, so a
                    // list of nulls produces a join with no dangling ON.
                    if (JoinColumns.Any(x => x != null))
                    {
                        sb.Append(builder.OnClause);

                        bool first = true;
                        foreach (IJoinColumn joinColumn in JoinColumns)
                        {
                            // Null entries are skipped without clearing first. For example, [null,
                            // a, b] writes ON a.Left = a.Right AND b.Left = b.Right, with no
                            // leading AND.
                            if (joinColumn != null)
                            {
                                if (first)
                                {
                                    first = false;
                                }
                                else
                                {
                                    sb.Append(builder.AndOperand);
                                }

                                builder.WriteFunction(sb, joinColumn.LeftFunction, joinColumn.Left);
                                sb.Append(builder.EqualOperator);
                                builder.WriteFunction(sb, joinColumn.RightFunction, joinColumn.Right);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        protected JoinSpec(EJoinType joinType, ITableSpec table, IEnumerable<IJoinColumn> joinColumns)
        {
            JoinType = joinType;
            Table = table;
            JoinColumns = joinColumns;
        }

    }

    /// <summary>Specifies a JOIN-clause with an ON-expression</summary>
    internal class JoinExpressionSpec : IJoinSpec
    {
        public EJoinType JoinType
        {
            get; private set;
        }
        public ITableSpec Table
        {
            get; private set;
        }
        public ISqlExpression OnExpression
        {
            get; private set;
        }

        public IEnumerable<IJoinColumn> JoinColumns
        {
            get; private set;
        }

        #region IWriteSql implementation

        /// <summary>
        /// The join keyword and table are written the same way as in JoinSpec. OnExpression renders
        /// itself in the caller's mode after the builder's ON text.
        /// </summary>
        public void WriteSql(StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
        {
            if (sb != null && builder != null)
            {
                sb.Append(builder.JoinText(JoinType));
                Table.WriteSql(sb, info, builder, mode);
                // A null expression yields a join without any ON clause.
                if (OnExpression != null)
                {
                    sb.Append(builder.OnClause);

                    OnExpression.WriteSql(sb, info, builder, mode);
                }
            }
        }
        #endregion

        public JoinExpressionSpec(EJoinType joinType, ITableSpec table, ISqlExpression onExpression)
        {
            JoinType = joinType;
            Table = table;
            OnExpression = onExpression;
        }
    }
}
