/*
 * Hands out native database handles for one path, with a semaphore capping how many are out at
 * once. Acquire takes a slot, waiting up to the connect timeout, then reuses the most recently
 * returned idle handle or opens one through OpenDb, and counts it as in use. Release pushes the
 * handle back, lowers the count and frees the slot. CloseIdle and Dispose close idle handles
 * through CloseDb, and subclasses supply the path and the open and close steps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using WelriVio.Database.Properties;
using WelriVio.Utility;

namespace WelriVio.Database
{
    /// <summary>
    /// The native handles opened for one connection string: at most maxPoolSize are handed out at
    /// a time, and a caller waits up to connectTimeout for one to come back. Returned handles are
    /// kept open and reused.
    /// </summary>
    public abstract class DbPoolData<T> : IDisposable where T : class
    {
        private readonly TimeSpan m_connectTimeout;
        private readonly Stack<T> m_idle;
        private SemaphoreSlim m_slots;
        private int m_inUse;

        protected DbPoolData(int maxPoolSize, TimeSpan connectTimeout)
        {
            m_connectTimeout = connectTimeout;
            m_idle = new Stack<T>();
            // At least one slot always exists, so a maxPoolSize of 0 or -3 gives a limit of 1.
            m_slots = new SemaphoreSlim(Math.Max(maxPoolSize, 1));
        }

        protected abstract string GetDbPath();
        protected abstract T OpenDb(bool create);
        protected abstract void CloseDb(T value);

        internal int InUse
        {
            get { return m_inUse; }
        }

        internal T Acquire(bool create, ILogger logger)
        {
            var path = GetDbPath();
            // On timeout no slot was taken, so the throw needs no matching Release.
            if (!m_slots.Wait(m_connectTimeout))
            {
                logger.Trace(Resources.PoolTimeout, path);
                throw new TimeoutException("No free connection to " + path);
            }
            try
            {
                T value = null;
                lock (m_idle)
                {
                    if (m_idle.Count > 0)
                        value = m_idle.Pop();
                }
                if (value != null)
                {
                    logger.Trace(Resources.PoolReuse, path);
                }
                else
                {
                    logger.Trace(create ? Resources.PoolCreatingPath : Resources.PoolOpeningPath, path);
                    value = OpenDb(create);
                    // Logs the count including this handle before m_inUse is raised, so with two
                    // already in use it logs 3.
                    logger.Trace(create ? Resources.PoolCreate : Resources.PoolOpen, path, Count(m_inUse + 1));
                }
                Interlocked.Increment(ref m_inUse);
                return value;
            }
            catch
            {
                // Gives the slot back when opening or tracing fails, so a failed acquire does not
                // shrink the pool.
                m_slots.Release();
                throw;
            }
        }

        internal void Release(T value, ILogger logger)
        {
            lock (m_idle)
            {
                // The handle is on the idle stack before the slot is freed, so a waiter woken by
                // that release can pop it.
                m_idle.Push(value);
            }
            logger.Trace(Resources.PoolRelease, GetDbPath(), Count(Interlocked.Decrement(ref m_inUse)));
            // A handle that comes back after the pool was disposed is closed by its caller.
            m_slots?.Release();
        }

        /// <summary>
        /// Closes the handles that are not in use.
        /// </summary>
        internal void CloseIdle()
        {
            lock (m_idle)
            {
                // Handles currently handed out are not on the stack, so they stay open.
                while (m_idle.Count > 0)
                    CloseDb(m_idle.Pop());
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
                CloseIdle();
                UsefulExtensions.ThreadSafeDispose(ref m_slots);
            }
        }

        private static string Count(int count)
        {
            return count.ToString(CultureInfo.InvariantCulture);
        }
    }
}
