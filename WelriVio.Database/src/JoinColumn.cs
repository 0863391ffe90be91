/*
 * Describes one equality pair in a join condition: a column under the left table alias and one
 * under the right, each of which can be wrapped in an aggregate function. The factories build both
 * aliased column specs through ColumnSpec.Create. JoinSpec.WriteSql later renders each pair as
 * left, equal operator, right through SqlBuilder.WriteFunction. All four properties are set only
 * in the constructor.
 */
namespace WelriVio.Database
{
    public class JoinColumn : IJoinColumn
    {
        /// <summary>
        /// Shortcut for a plain column-to-column match: both sides get EColumnFunction.None, so
        /// WriteFunction writes them as bare, optionally alias-qualified columns.
        /// </summary>
        public static IJoinColumn Create(string leftTableAlias, string leftColumn, string rightTableAlias, string rightColumn)
        {
            return new JoinColumn(leftTableAlias, leftColumn, EColumnFunction.None, rightTableAlias, rightColumn, EColumnFunction.None);
        }

        public static IJoinColumn Create(string leftTableAlias, string leftColumn, EColumnFunction leftFunction, string rightTableAlias, string rightColumn, EColumnFunction rightFunction)
        {
            return new JoinColumn(leftTableAlias, leftColumn, leftFunction, rightTableAlias, rightColumn, rightFunction);
        }

        public IAliasedColumnSpec Left
        {
            get;
            private set;
        }
        public EColumnFunction LeftFunction
        {
            get;
            private set;
        }
        public IAliasedColumnSpec Right
        {
            get;
            private set;
        }
		public EColumnFunction RightFunction
        {
            get;
            private set;
        }

        protected JoinColumn(string leftTableAlias, string leftColumn, EColumnFunction leftFunction, string rightTableAlias, string rightColumn, EColumnFunction rightFunction)
        {
            // ColumnSpec.Create takes the column name first and the alias second, which is the
            // reverse of this constructor's parameter order.
            Left = ColumnSpec.Create(leftColumn, leftTableAlias);
            LeftFunction = leftFunction;
            Right = ColumnSpec.Create(rightColumn, rightTableAlias);
            RightFunction = rightFunction;
        }
    }
}
