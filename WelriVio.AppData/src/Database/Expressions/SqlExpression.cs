/*
 * Wraps an expression tree as an object that can write itself as SQL. The private constructor runs
 * DisallowVarChecker on the tree before storing it. WriteSql then hands the stored tree to
 * SqlExpressionWriter together with the caller's builder and mode.
 */
using System;
using System.Linq.Expressions;
using System.Text;
using WelriVio.AppData.Expressions;
using WelriVio.Database;

namespace WelriVio.AppData.Database.Expressions
{
    internal sealed class SqlExpression : ISqlExpression, IWriteSql
    {
        private readonly Expression _expression;

        internal static ISqlExpression Create(Expression expression)
        {
            if (expression == null)
                throw new ArgumentNullException("expression");

            return new SqlExpression(expression);
        }

        private SqlExpression(Expression expression)
        {
            if (expression == null)
                throw new ArgumentNullException("expression");

            // Create is the only way to construct an instance, so every instance has passed this
            // check, and WriteSql does not repeat it.
            DisallowVarChecker.Check(expression);
            _expression = expression;
        }

        public void WriteSql(StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode)
        {
            SqlExpressionWriter.WriteSql(_expression, sb, info, builder, mode);
        }
    }
}
