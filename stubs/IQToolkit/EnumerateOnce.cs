// Stand-in for IQToolkit's EnumerateOnce<T>: a sequence that may be enumerated a single time, as a streamed reader allows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace IQToolkit.Utils
{
    public class EnumerateOnce<T> : IEnumerable<T>
    {
        private IEnumerable<T> _enumerable;

        public EnumerateOnce(IEnumerable<T> enumerable)
        {
            _enumerable = enumerable;
        }

        public IEnumerator<T> GetEnumerator()
        {
            var en = Interlocked.Exchange(ref _enumerable, null);
            if (en == null)
                throw new InvalidOperationException("Enumerated more than once");
            return en.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
