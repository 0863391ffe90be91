/*
 * Wraps a HashSet behind ISet<T> and takes a lock on that inner set in each member, so every
 * single call runs without interleaving with the others. A sequence of calls, such as Contains
 * followed by Add, is not atomic as a whole. Enumeration works on a copy taken under the lock, so
 * callers iterate a snapshot that later writes do not change.
 */
using System.Collections;
using System.Collections.Generic;

namespace WelriVio.Utility
{
    // A thread saftey locked set. This class allows multiple threads to read and update the list.
    public class LockedSet<T> : ISet<T>
    {
        /// <summary>
        /// Serves as both storage and lock object; it is private, so only this class can take the
        /// lock.
        /// </summary>
        private readonly ISet<T> _set;

        public LockedSet()
        {
            _set = new HashSet<T>();
        }

        /// <summary>
        /// Duplicates in values collapse to one entry, using the default equality comparer for T.
        /// </summary>
        public LockedSet(IEnumerable<T> values)
        {
            _set = new HashSet<T>(values);
        }

        /// <summary>
        /// With a comparer such as KeyComparer.CaseInsensitiveInvariant, "A" and "a" count as the
        /// same item.
        /// </summary>
        public LockedSet(IEqualityComparer<T> comparer)
        {
            _set = new HashSet<T>(comparer);
        }

        public LockedSet(IEnumerable<T> values, IEqualityComparer<T> comparer)
        {
            _set = new HashSet<T>(values, comparer);
        }

        /// <summary>
        /// Returns false when an equal item is already present, leaving the set unchanged.
        /// </summary>
        public bool Add(T item)
        {
            lock (_set)
            {
                return _set.Add(item);
            }
        }

        /// <summary>
        /// The other sequence is enumerated while the lock is held, so every other caller waits
        /// until it has been fully read.
        /// </summary>
        public void ExceptWith(IEnumerable<T> other)
        {
            lock (_set)
            {
                _set.ExceptWith(other);
            }
        }

        public void IntersectWith(IEnumerable<T> other)
        {
            lock (_set)
            {
                _set.IntersectWith(other);
            }
        }

        /// <summary>
        /// Uses this set's comparer; e.g. {1,2} is a proper subset of {1,2,3} but not of {1,2}.
        /// </summary>
        public bool IsProperSubsetOf(IEnumerable<T> other)
        {
            lock (_set)
            {
                return _set.IsProperSubsetOf(other);
            }
        }

        public bool IsProperSupersetOf(IEnumerable<T> other)
        {
            lock (_set)
            {
                return _set.IsProperSupersetOf(other);
            }
        }

        public bool IsSubsetOf(IEnumerable<T> other)
        {
            lock (_set)
            {
                return _set.IsSubsetOf(other);
            }
        }

        public bool IsSupersetOf(IEnumerable<T> other)
        {
            lock (_set)
            {
                return _set.IsSupersetOf(other);
            }
        }

        public bool Overlaps(IEnumerable<T> other)
        {
            lock (_set)
            {
                return _set.Overlaps(other);
            }
        }

        public bool SetEquals(IEnumerable<T> other)
        {
            lock (_set)
            {
                return _set.SetEquals(other);
            }
        }

        /// <summary>
        /// Keeps the items found in exactly one of the two; e.g. {1,2} with {2,3} becomes {1,3}.
        /// </summary>
        public void SymmetricExceptWith(IEnumerable<T> other)
        {
            lock (_set)
            {
                _set.SymmetricExceptWith(other);
            }
        }

        public void UnionWith(IEnumerable<T> other)
        {
            lock (_set)
            {
                _set.UnionWith(other);
            }
        }

        /// <summary>
        /// The ICollection&lt;T&gt; form returns void, so a duplicate is dropped without any signal
        /// to the caller.
        /// </summary>
        void ICollection<T>.Add(T item)
        {
            lock (_set)
            {
                _set.Add(item);
            }
        }

        public void Clear()
        {
            lock (_set)
            {
                _set.Clear();
            }
        }

        public bool Contains(T item)
        {
            lock (_set)
            {
                return _set.Contains(item);
            }
        }

        /// <summary>
        /// The inner HashSet throws if the array has too little room from arrayIndex onward.
        /// </summary>
        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (_set)
            {
                _set.CopyTo(array, arrayIndex);
            }
        }

        public int Count
        {
            get
            {
                lock (_set)
                {
                    return _set.Count;
                }
            }
        }

        /// <summary>
        /// A HashSet-backed collection reports false here.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                lock (_set)
                {
                    return _set.IsReadOnly;
                }
            }
        }

        public bool Remove(T item)
        {
            lock (_set)
            {
                return _set.Remove(item);
            }
        }

        /// <summary>
        /// Each call copies every item, so the cost grows with Count, and the snapshot can already
        /// be stale when it is read.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            lock (_set)
            {
                // Create a list from the set and return the enumerator from the list. Otherwise 
                // if we return the enumerator from the set the result can be invalidated (colleciton
                // modified exception) as other threads write to the list.
                var list = new List<T>(_set);
                return list.GetEnumerator();
            }
        }

        /// <summary>
        /// The non-generic enumerator uses the same snapshot copy.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
