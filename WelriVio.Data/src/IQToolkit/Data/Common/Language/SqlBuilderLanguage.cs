/*
 * Adapts the generic query language to a SqlBuilder, which supplies the function names and the SQL
 * formatting. The language builds function-call expressions for generated ids and affected-row
 * counts from the builder's names. It also hands the same builder to the linguist it creates. That
 * linguist rewrites ordering, runs the base translation, drops unused columns and formats the
 * result through SqlBuilderFormatter.
 */
using System;
using System.Linq.Expressions;
using WelriVio.Database;

namespace IQToolkit.Data.Common.Language
{
    /// <summary>
    /// Query Language decorator for 'SqlBuilder' specific syntax.
    /// </summary>
    internal sealed class SqlBuilderLanguage : QueryLanguage
    {
        /// <summary>
        /// Supplies the scope-identity and rows-affected function names used below.
        /// </summary>
        private SqlBuilder _sqlBuilder;

        public SqlBuilderLanguage(SqlBuilder sqlBuilder)
        {
            if (sqlBuilder == null)
            {
                throw new ArgumentNullException("sqlBuilder");
            }

            this._sqlBuilder = sqlBuilder;
        }

        public override Expression GetGeneratedIdExpression(IMetaDataMember member)
        {
            if (member == null)
            {
                throw new ArgumentNullException("member");
            }

            // The call is typed by the member's column type and built with a null argument list.
            return new FunctionExpression(member.ColumnType, this._sqlBuilder.ScopeIdentityFuncName, null);
        }

        public override Expression GetRowsAffectedExpression(Expression command)
        {
            // The command argument is ignored; the result is always an int-typed call to the
            // builder's rows-affected function.
            return new FunctionExpression(typeof(int), this._sqlBuilder.RowsAffectedFuncName, null);
        }

        public override bool IsRowsAffectedExpressions(Expression expression)
        {
            FunctionExpression fex = expression as FunctionExpression;
            // Matches by function name alone, so any FunctionExpression carrying that name counts.
            return fex != null && fex.Name == this._sqlBuilder.RowsAffectedFuncName;
        }

        public override QueryLinguist CreateLinguist(QueryTranslator translator)
        {
            return new SqlBuilderLinguist(this, translator, this._sqlBuilder);
        }

        private class SqlBuilderLinguist : QueryLinguist
        {
            private SqlBuilder _sqlBuilder;

            public SqlBuilderLinguist(SqlBuilderLanguage language, QueryTranslator translator, SqlBuilder sqlBuilder)
                : base(language, translator)
            {
                if (sqlBuilder == null)
                {
                    throw new ArgumentNullException("sqlBuilder");
                }

                this._sqlBuilder = sqlBuilder;
            }

            public override Expression Translate(Expression expression)
            {
                // Ordering is rewritten before the base translation, and unused columns are
                // removed only after it.
                expression = OrderByRewriter.Rewrite(expression);
                expression = base.Translate(expression);
                expression = UnusedColumnRemover.Remove(expression);
                return expression;
            }

            public override string Format(Expression expression)
            {
                // Formatting uses the same builder that supplied the function names.
                return SqlBuilderFormatter.Format(this._sqlBuilder, expression);
            }
        }
    }
}
