/*
 * Expression-tree leaf that holds a resolved select column. It is typed as DynamicValue so it
 * combines with other dynamic operands, and visitors reach it through VisitDbColumnSpecExpression.
 */
using System;
using System.Linq.Expressions;
using WelriVio.Database;

namespace WelriVio.AppData.Expressions
{
    /// <summary>
    /// A database column that an attribute or variable path resolved to.
    /// </summary>
    public sealed class DbColumnSpecExpression : WeltadorExpression
    {
        public override WeltadorExpressionType WeltadorNodeType => WeltadorExpressionType.DbColumnSpec;

        public override Type Type => typeof(DynamicValue);

        public ISelectColumnSpec Column { get; }

        internal DbColumnSpecExpression(ISelectColumnSpec column)
        {
            Column = column ?? throw new ArgumentNullException(nameof(column));
        }

        protected override Expression Accept(WeltadorExpressionVisitor visitor) => visitor.VisitDbColumnSpecExpression(this);

        /// <summary>
        /// Prints as "alias.column", or as the column alone when there is no table alias.
        /// </summary>
        public override string ToString() => (Column.TableAlias == null ? string.Empty : Column.TableAlias + ".") + Column.ColumnName;
    }
}
