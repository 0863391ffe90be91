// Stand-in for IQToolkit's QueryCache: keeps, per table of a model, the command that reads the table and the reader of its rows.
using System;
using System.Collections.Concurrent;

namespace IQToolkit
{
    public class QueryCache
    {
        private static readonly QueryCache g_instance = new QueryCache();
        private readonly ConcurrentDictionary<object, object> _entries = new ConcurrentDictionary<object, object>();

        public static bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Null while the cache is disabled.
        /// </summary>
        public static QueryCache Instance => IsEnabled ? g_instance : null;

        public void Clear()
        {
            _entries.Clear();
        }

        internal T GetOrAdd<T>(object key, Func<T> create) where T : class
        {
            return (T)_entries.GetOrAdd(key, _ => create());
        }
    }
}
