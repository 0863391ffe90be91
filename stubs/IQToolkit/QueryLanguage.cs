// Stand-in for IQToolkit's QueryLanguage, QueryLinguist and QueryTranslator: a query is translated by binding each table it reads, and a table is formatted as the SQL that reads all its rows; the rest of the query is run in memory by EntityProvider.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using WelriVio.Database;

namespace IQToolkit.Data.Common
{
    public abstract class QueryLanguage
    {
        public abstract Expression GetGeneratedIdExpression(IMetaDataMember member);
        public abstract Expression GetRowsAffectedExpression(Expression command);
        public abstract bool IsRowsAffectedExpressions(Expression expression);
        public abstract QueryLinguist CreateLinguist(QueryTranslator translator);
    }

    public abstract class QueryLinguist
    {
        protected QueryLinguist(QueryLanguage language, QueryTranslator translator)
        {
            Language = language ?? throw new ArgumentNullException(nameof(language));
            Translator = translator ?? throw new ArgumentNullException(nameof(translator));
        }

        public QueryLanguage Language { get; }
        public QueryTranslator Translator { get; }

        public virtual Expression Translate(Expression expression)
        {
            return Translator.Translate(expression);
        }

        /// <summary>
        /// The command text for a TableExpression.
        /// </summary>
        public abstract string Format(Expression expression);
    }

    public class QueryTranslator
    {
        private readonly EntityProvider _provider;

        public QueryTranslator(EntityProvider provider)
        {
            _provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// Each table of the provider that the query reads becomes a TableExpression, also one
        /// that a lambda of the query reaches through a captured variable, so it is read once.
        /// </summary>
        public Expression Translate(Expression expression)
        {
            return new TableBinder(_provider).Visit(expression);
        }

        private sealed class TableBinder : ExpressionVisitor
        {
            private readonly EntityProvider _provider;

            public TableBinder(EntityProvider provider)
            {
                _provider = provider;
            }

            protected override Expression VisitConstant(ConstantExpression node)
            {
                return Bind(node.Value, node.Type) ?? node;
            }

            protected override Expression VisitMember(MemberExpression node)
            {
                object value;
                if (typeof(IQueryable).GetTypeInfo().IsAssignableFrom(node.Type.GetTypeInfo()) && TryEvaluate(node, out value))
                    return Bind(value, node.Type) ?? base.VisitMember(node);
                return base.VisitMember(node);
            }

            private Expression Bind(object value, Type type)
            {
                var table = value as IQueryable;
                var constant = table?.Expression as ConstantExpression;
                if (table == null || table.Provider != _provider || constant == null || constant.Value != table)
                    return null;
                var metaTable = _provider.Model.GetTable(table.ElementType);
                return metaTable == null ? null : new TableExpression(metaTable, type);
            }

            /// <summary>
            /// The value of a constant or of a chain of fields and properties on one.
            /// </summary>
            private static bool TryEvaluate(Expression expression, out object value)
            {
                value = null;
                var constant = expression as ConstantExpression;
                if (constant != null)
                {
                    value = constant.Value;
                    return true;
                }
                var member = expression as MemberExpression;
                object target = null;
                if (member == null || (member.Expression != null && (!TryEvaluate(member.Expression, out target) || target == null)))
                    return false;
                var field = member.Member as FieldInfo;
                var property = member.Member as PropertyInfo;
                if (field != null)
                    value = field.GetValue(target);
                else if (property != null && property.GetIndexParameters().Length == 0)
                    value = property.GetValue(target);
                else
                    return false;
                return true;
            }
        }
    }

    /// <summary>
    /// All the rows of one table.
    /// </summary>
    public sealed class TableExpression : Expression
    {
        private readonly Type _type;

        public TableExpression(IMetaTable table, Type type)
        {
            Table = table;
            _type = type;
        }

        public IMetaTable Table { get; }
        public override ExpressionType NodeType => ExpressionType.Extension;
        public override Type Type => _type;

        protected override Expression VisitChildren(ExpressionVisitor visitor)
        {
            return this;
        }
    }

    /// <summary>
    /// Ordering is applied in memory with the rest of the query, so no ORDER BY is moved here.
    /// </summary>
    public static class OrderByRewriter
    {
        public static Expression Rewrite(Expression expression)
        {
            return expression;
        }
    }

    /// <summary>
    /// A table is read with every column, since the rows are built whole, so no column is unused.
    /// </summary>
    public static class UnusedColumnRemover
    {
        public static Expression Remove(Expression expression)
        {
            return expression;
        }
    }

    public static class SqlBuilderFormatter
    {
        /// <summary>
        /// SELECT of every data member of the table, in the members' order.
        /// </summary>
        public static string Format(SqlBuilder builder, Expression expression)
        {
            if (builder == null)
                throw new ArgumentNullException(nameof(builder));
            var table = (expression as TableExpression)?.Table;
            if (table == null)
                throw new NotSupportedException("Only a table can be formatted");
            var spec = SqlSpec.CreateSelect(table.DataMembers.Select(x => ColumnSpec.CreateSelect(x.ColumnName)).ToArray(),
                TableSpec.Create(table.TableName));
            var sb = new StringBuilder();
            spec.WriteSql(sb, null, builder, SqlWriteMode.Statement);
            return sb.ToString();
        }
    }
}
