/*
 * Hands out native handles from per-key pools and takes them back. GetConnection finds or creates
 * the pool data for a connection string, acquires a handle from it and records which pool data
 * owns that handle; ReturnConnection uses the record to send the handle back to its owner or to
 * close it. Both dictionaries are read and changed only under the lock on m_pools, while the pool
 * data's own Acquire, Release, CloseIdle and Dispose run outside that lock. A subclass supplies
 * only CloseDb.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Utility;

namespace WelriVio.Database
{
    /// <summary>
    /// Pools native handles by connection string. The pool data for a key is created on its first
    /// request; clearing a key closes its idle handles, and a handle returned after that is closed
    /// instead of pooled.
    /// </summary>
    public abstract class DbConnectionPool<T> : IDisposable where T : class
    {
        /// <summary>
        /// Ordinal comparison: keys that differ only in case get separate pools.
        /// </summary>
        private readonly IDictionary<string, DbPoolData<T>> m_pools = new Dictionary<string, DbPoolData<T>>(StringComparer.Ordinal);
        /// <summary>
        /// Each handle now handed out, mapped to the pool data it came from; the entry lives from
        /// GetConnection until ReturnConnection.
        /// </summary>
        private readonly IDictionary<T, DbPoolData<T>> m_owners = new Dictionary<T, DbPoolData<T>>();

        protected abstract void CloseDb(T value);

        public T GetConnection(string key, Func<string, DbPoolData<T>> createPoolData, bool create, ILogger logger)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            if (createPoolData == null)
                throw new ArgumentNullException(nameof(createPoolData));

            DbPoolData<T> data;
            lock (m_pools)
            {
                if (!m_pools.TryGetValue(key, out data))
                {
                    data = createPoolData(key);
                    m_pools[key] = data;
                }
            }
            // Acquire runs outside the lock, so a slow open does not hold up callers of other
            // keys.
            var value = data.Acquire(create, logger);
            lock (m_pools)
            {
                m_owners[value] = data;
            }
            return value;
        }

        public void ReturnConnection(string key, T value, ILogger logger)
        {
            if (value == null)
                return;
            DbPoolData<T> data, owner;
            lock (m_pools)
            {
                m_pools.TryGetValue(key ?? string.Empty, out data);
                m_owners.TryGetValue(value, out owner);
                m_owners.Remove(value);
            }
            // A handle with no owner record, such as one returned a second time, is closed
            // directly.
            if (owner == null)
                CloseDb(value);
            else
            {
                owner.Release(value, logger);
                // The owner is no longer the pool registered for this key, as after
                // ClearConnection, so it is shut down once nothing from it is in use.
                if (data != owner)
                {
                    owner.CloseIdle();
                    if (owner.InUse == 0)
                        owner.Dispose();
                }
            }
        }

        public void ClearConnection(string key)
        {
            DbPoolData<T> data;
            lock (m_pools)
            {
                if (key == null || !m_pools.TryGetValue(key, out data))
                    return;
                m_pools.Remove(key);
            }
            // A pool with handles still out is not disposed here; the last ReturnConnection to it
            // does that.
            data.CloseIdle();
            if (data.InUse == 0)
                data.Dispose();
        }

        public bool PoolDataExists(string key)
        {
            lock (m_pools)
            {
                return key != null && m_pools.ContainsKey(key);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DbPoolData<T>[] pools;
                lock (m_pools)
                {
                    pools = m_pools.Values.ToArray();
                    m_pools.Clear();
                }
                foreach (var data in pools)
                    data.Dispose();
            }
        }
    }
}
