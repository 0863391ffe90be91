// Stand-in for IQToolkit's EntityProvider: each table a query reads is fetched through the executor with the language's SQL, and the query itself runs over those rows with LINQ to objects, with SQL's answers (SqlSemantics).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IQToolkit.Data.Common;
using WelriVio.Database;

namespace IQToolkit.Data
{
    public abstract class EntityProvider : IQueryProvider
    {
        private static readonly MethodInfo ReadTableMethod = typeof(EntityProvider).GetTypeInfo().GetDeclaredMethod(nameof(ReadTable));

        protected EntityProvider(IMetaModel model, QueryLanguage language)
        {
            Model = model ?? throw new ArgumentNullException(nameof(model));
            Language = language ?? throw new ArgumentNullException(nameof(language));
        }

        public IMetaModel Model { get; }
        public QueryLanguage Language { get; }

        protected abstract QueryExecutor CreateExecutor();
        public abstract T CommandF<T>(Func<DbCommand, T> func);
        public abstract T TransactionF<T>(Func<DbCommand, T> func);
        public abstract bool Executing();
        public abstract bool ExecutingTransaction();

        public void CommandA(Action<DbCommand> act)
        {
            if (act == null)
                throw new ArgumentNullException(nameof(act));
            CommandF(cmd =>
            {
                act(cmd);
                return 0;
            });
        }

        public void TransactionA(Action<DbCommand> act)
        {
            if (act == null)
                throw new ArgumentNullException(nameof(act));
            TransactionF(cmd =>
            {
                act(cmd);
                return 0;
            });
        }

        public IQueryable<T> CreateQuery<T>(Expression expression)
        {
            return new Query<T>(this, expression);
        }

        public IQueryable CreateQuery(Expression expression)
        {
            var elementType = ElementType(expression.Type) ?? throw new ArgumentOutOfRangeException(nameof(expression));
            return (IQueryable)Activator.CreateInstance(typeof(Query<>).MakeGenericType(elementType), this, expression);
        }

        public T Execute<T>(Expression expression)
        {
            return (T)Execute(expression);
        }

        /// <summary>
        /// A query for a sequence gives all its rows in a list; any other query its single value.
        /// </summary>
        public object Execute(Expression expression)
        {
            if (expression == null)
                throw new ArgumentNullException(nameof(expression));
            var linguist = Language.CreateLinguist(new QueryTranslator(this));
            // IQToolkit formats the whole translated query as one SQL command run on the database.
            // Here only each TableExpression becomes SQL, as a read of that whole table. Filters,
            // joins, ordering and paging run in memory after SqlSemantics, so each execution reads
            // every row of every table the query names.
            var local = SqlSemantics.Apply(new TableReader(this, linguist).Visit(linguist.Translate(expression)));
            IQueryProvider inMemory = new EnumerableQuery<object>(Enumerable.Empty<object>());
            var elementType = ElementType(expression.Type);
            if (elementType != null && typeof(IQueryable).GetTypeInfo().IsAssignableFrom(expression.Type.GetTypeInfo()))
                return Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType), inMemory.CreateQuery(local));
            return inMemory.Execute(local);
        }

        private IQueryable<T> ReadTable<T>(TableExpression table, QueryLinguist linguist)
        {
            var cache = QueryCache.Instance;
            var reader = cache != null
                ? cache.GetOrAdd(table.Table, () => new RowReader(table, linguist))
                : new RowReader(table, linguist);
            return CreateExecutor().Execute(reader.Command, r => (T)reader.Read(r), null).ToList().AsQueryable();
        }

        private static Type ElementType(Type sequenceType)
        {
            if (sequenceType == typeof(string))
                return null;
            var info = sequenceType.GetTypeInfo();
            var enumerable = info.IsGenericType && sequenceType.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? sequenceType
                : info.ImplementedInterfaces.FirstOrDefault(x => x.GetTypeInfo().IsGenericType && x.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable?.GenericTypeArguments[0];
        }

        /// <summary>
        /// Puts the rows of each table in place of its TableExpression.
        /// </summary>
        private sealed class TableReader : ExpressionVisitor
        {
            private readonly EntityProvider _provider;
            private readonly QueryLinguist _linguist;

            public TableReader(EntityProvider provider, QueryLinguist linguist)
            {
                _provider = provider;
                _linguist = linguist;
            }

            protected override Expression VisitExtension(Expression node)
            {
                var table = node as TableExpression;
                if (table == null)
                    return base.VisitExtension(node);
                var rowType = table.Table.RowType;
                var rows = ReadTableMethod.MakeGenericMethod(rowType).Invoke(_provider, new object[] { table, _linguist });
                return Expression.Constant(rows, typeof(IQueryable<>).MakeGenericType(rowType));
            }
        }

        /// <summary>
        /// The command that reads a table and the builder of a row from its fields; field i is data
        /// member i of the table.
        /// </summary>
        private sealed class RowReader
        {
            private readonly IMetaTable _table;
            private readonly IMetaDataMember[] _members;
            private readonly Func<FieldReader, object[]> _values;

            public RowReader(TableExpression table, QueryLinguist linguist)
            {
                _table = table.Table;
                _members = _table.DataMembers.ToArray();
                Command = new QueryCommand(linguist.Format(table), null);
                var reader = Expression.Parameter(typeof(FieldReader), "reader");
                var readValue = typeof(FieldReader).GetTypeInfo().GetDeclaredMethod(nameof(FieldReader.ReadValue));
                _values = Expression.Lambda<Func<FieldReader, object[]>>(
                    Expression.NewArrayInit(typeof(object), _members.Select((x, i) => Expression.Convert(
                        Expression.Call(reader, readValue.MakeGenericMethod(x.ColumnType), Expression.Constant(i)), typeof(object)))),
                    reader).Compile();
            }

            public QueryCommand Command { get; }

            public object Read(FieldReader reader)
            {
                var values = _values(reader);
                var row = _table.CreateRow();
                for (var i = 0; i < _members.Length; i++)
                    _members[i].SetValue(row, values[i]);
                return row;
            }
        }
    }
}
