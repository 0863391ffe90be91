/*
 * Presents a dictionary with typed values as a read-only dictionary of objects, without copying
 * its entries. Lookups, key checks, counts and enumeration pass through to the wrapped dictionary
 * and upcast each value on the way out. Every member that would change the contents throws
 * NotSupportedException, and IsReadOnly reports true.
 */
namespace Mustache
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Adapts an IDictionary of type TValue into an IDictionary of type Object.
    /// </summary>
    class UpcastDictionary<TValue> : IDictionary<string, object>
    {
        /// <summary>
        /// The wrapped dictionary, consulted on every read, so later changes to it show through
        /// this adapter.
        /// </summary>
        readonly IDictionary<string, TValue> _dictionary;

        public UpcastDictionary(IDictionary<string, TValue> dictionary)
        {
            _dictionary = dictionary;
        }

        #region IDictionary<string, object> Members

        #region Supported members

        public bool ContainsKey(string key)
        {
            return _dictionary.ContainsKey(key);
        }

        public ICollection<string> Keys
        {
            get { return _dictionary.Keys; }
        }

        /// <summary>
        /// On a miss the out value is null rather than default(TValue), because it is typed as
        /// object.
        /// </summary>
        public bool TryGetValue(string key, out object value)
        {
            TValue typedValue;
            if (_dictionary.TryGetValue(key, out typedValue))
            {
                value = typedValue;
                return true;
            }
            value = null;
            return false;
        }

        public ICollection<object> Values
        {
            // Cast and ToArray build a new array on each call, so the result is a snapshot, unlike
            // Keys, which hands back the wrapped collection itself.
            get { return _dictionary.Values.Cast<object>().ToArray(); }
        }

        public object this[string key]
        {
            // A missing key is handled by the wrapped dictionary's own indexer.
            get { return _dictionary[key]; }
            [EditorBrowsable(EditorBrowsableState.Never)]
            set { throw new System.NotSupportedException(); }
        }

        #endregion

        #region Unsupported members

        [EditorBrowsable(EditorBrowsableState.Never)]
        void IDictionary<string, object>.Add(string key, object value)
        {
            throw new System.NotSupportedException();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        bool IDictionary<string, object>.Remove(string key)
        {
            throw new System.NotSupportedException();
        }

        #endregion

        #endregion

        #region ICollection<KeyValuePair<string, object>> Members

        #region Supported members

        public int Count
        {
            get { return _dictionary.Count; }
        }

        #endregion

        #region Unsupported members


        [EditorBrowsable(EditorBrowsableState.Never)]
        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item)
        {
            throw new System.NotSupportedException();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        void ICollection<KeyValuePair<string, object>>.Clear()
        {
            throw new System.NotSupportedException();
        }

        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item)
        {
            // A pair only matches when its value is a TValue, and a null value fails this test.
            // Example: with TValue int, a pair holding 5L (a long) returns false even if its key
            // maps to 5.
            if (!(item.Value is TValue)) return false;
            var typedItem = new KeyValuePair<string, TValue>(item.Key, (TValue)item.Value);
            return _dictionary.Contains(typedItem);
        }

        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            // The pairs go into a new array first, and Array.CopyTo throws if the target lacks
            // room from arrayIndex onward.
            _dictionary.Select(p => new KeyValuePair<string, object>(p.Key, p.Value)).ToArray().CopyTo(array, arrayIndex);
        }

        bool ICollection<KeyValuePair<string, object>>.IsReadOnly
        {
            get { return true; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item)
        {
            throw new System.NotSupportedException();
        }

        #endregion

        #endregion

        #region IEnumerable<KeyValuePair<string, object>> Members

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            // The projection is lazy, so each pair is built as the enumerator moves.
            return _dictionary.Select(p => new KeyValuePair<string, object>(p.Key, p.Value)).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
