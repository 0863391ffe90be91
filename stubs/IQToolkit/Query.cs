// Stand-in for IQToolkit's Query<T>: a LINQ query over an EntityProvider (IQToolkit is not served).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IQToolkit
{
    public class Query<T> : IOrderedQueryable<T>
    {
        public Query(IQueryProvider provider, Expression expression)
        {
            Provider = provider ?? throw new ArgumentNullException(nameof(provider));
            // An expression whose type is not IQueryable<T> is accepted here, while IQToolkit
            // throws ArgumentOutOfRangeException.
            Expression = expression ?? throw new ArgumentNullException(nameof(expression));
        }

        public Expression Expression { get; }
        public IQueryProvider Provider { get; }
        public Type ElementType => typeof(T);

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)Provider.Execute(Expression)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
