using System.Collections;
using System.Collections.Generic;

namespace WelriVio.Database
{
    /// <summary>
    /// A collection that many threads may add to and remove from, as connections, commands and
    /// readers register and leave. Each call holds the lock on the inner list.
    /// </summary>
    public class SynchronisedCollection<T> : ICollection<T>
    {
        private readonly List<T> _list = new List<T>();

        public int Count
        {
            get
            {
                lock (_list)
                {
                    return _list.Count;
                }
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(T item)
        {
            lock (_list)
            {
                _list.Add(item);
            }
        }

        public void Clear()
        {
            lock (_list)
            {
                _list.Clear();
            }
        }

        public bool Contains(T item)
        {
            lock (_list)
            {
                return _list.Contains(item);
            }
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (_list)
            {
                _list.CopyTo(array, arrayIndex);
            }
        }

        public bool Remove(T item)
        {
            lock (_list)
            {
                return _list.Remove(item);
            }
        }

        /// <summary>
        /// Enumerates a copy, so an item may dispose and remove itself while the others are walked.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            lock (_list)
            {
                return new List<T>(_list).GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
