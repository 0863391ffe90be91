/*
 * Every member takes the same lock, so calls run one at a time; a slow factory holds up every
 * other caller, and a factory that calls back into this dictionary on the same thread re-enters
 * the lock rather than deadlocking, as C# locks are reentrant. Results holding many entries, such
 * as Keys, Values and the enumerator, are copies, so callers never touch the inner dictionary.
 * HookedUpdate relies on GetOrAdd keeping the first value stored for a member.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelriVio.Database
{
    /// <summary>
    /// A dictionary that many threads may read and update. Each call holds the lock on the inner
    /// dictionary; GetOrAdd and AddOrUpdate run their factories under that lock, so a key's value
    /// is created once.
    /// </summary>
    public class LockedDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        /// <summary>
        /// Also serves as the lock object; it is never handed out, so no outside code can lock on
        /// it.
        /// </summary>
        private readonly IDictionary<TKey, TValue> _dictionary;

        public LockedDictionary()
        {
            _dictionary = new Dictionary<TKey, TValue>();
        }

        public TValue GetOrAdd(TKey key, Func<TKey, TValue> valueFactory)
        {
            lock (_dictionary)
            {
                TValue value;
                // A second caller for the same key waits for the first, then finds the value and
                // never runs its factory.
                if (!_dictionary.TryGetValue(key, out value))
                {
                    // If the factory throws, nothing is stored and the exception reaches the
                    // caller.
                    value = valueFactory(key);
                    _dictionary[key] = value;
                }
                return value;
            }
        }

        public TValue AddOrUpdate(TKey key, Func<TKey, TValue> addValueFactory, Func<TKey, TValue, TValue> updateValueFactory)
        {
            lock (_dictionary)
            {
                TValue value;
                // Example: with 3 stored and an update factory (k, v) => v + 1, 4 is stored and
                // returned; for an absent key the add factory runs instead.
                value = _dictionary.TryGetValue(key, out value) ? updateValueFactory(key, value) : addValueFactory(key);
                _dictionary[key] = value;
                return value;
            }
        }

        public bool TryRemove(TKey key, out TValue value)
        {
            lock (_dictionary)
            {
                // Lookup and removal happen under one lock, so no other thread can remove the key
                // in between; an absent key gives false and the default value.
                return _dictionary.TryGetValue(key, out value) && _dictionary.Remove(key);
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                lock (_dictionary)
                {
                    // A missing key throws KeyNotFoundException, as the inner Dictionary does.
                    return _dictionary[key];
                }
            }
            set
            {
                lock (_dictionary)
                {
                    _dictionary[key] = value;
                }
            }
        }

        /// <summary>
        /// Keys and Values are copies, taken under the lock.
        /// </summary>
        public ICollection<TKey> Keys
        {
            get
            {
                lock (_dictionary)
                {
                    return new List<TKey>(_dictionary.Keys);
                }
            }
        }

        public ICollection<TValue> Values
        {
            get
            {
                lock (_dictionary)
                {
                    return new List<TValue>(_dictionary.Values);
                }
            }
        }

        public int Count
        {
            get
            {
                lock (_dictionary)
                {
                    // The count can change as soon as the lock is released.
                    return _dictionary.Count;
                }
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(TKey key, TValue value)
        {
            lock (_dictionary)
            {
                // A duplicate key throws ArgumentException, unlike the indexer setter, which
                // overwrites.
                _dictionary.Add(key, value);
            }
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            lock (_dictionary)
            {
                _dictionary.Add(item);
            }
        }

        public void Clear()
        {
            lock (_dictionary)
            {
                _dictionary.Clear();
            }
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            lock (_dictionary)
            {
                // True only when the key is present with an equal value.
                return _dictionary.Contains(item);
            }
        }

        public bool ContainsKey(TKey key)
        {
            lock (_dictionary)
            {
                return _dictionary.ContainsKey(key);
            }
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            lock (_dictionary)
            {
                _dictionary.CopyTo(array, arrayIndex);
            }
        }

        public bool Remove(TKey key)
        {
            lock (_dictionary)
            {
                return _dictionary.Remove(key);
            }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            lock (_dictionary)
            {
                // Removes the entry only if its stored value equals the given one.
                return _dictionary.Remove(item);
            }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (_dictionary)
            {
                return _dictionary.TryGetValue(key, out value);
            }
        }

        /// <summary>
        /// Enumerates a copy, so other threads may change the dictionary meanwhile.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            lock (_dictionary)
            {
                // The lock covers only the copy; enumeration then runs without it, so it sees no
                // later changes.
                return new List<KeyValuePair<TKey, TValue>>(_dictionary).GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
