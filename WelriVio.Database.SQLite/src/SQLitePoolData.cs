using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using WelriVio.Database.SQLite.CustomFunctions;
using WelriVio.Utility;

namespace WelriVio.Database.SQLite
{

internal class SQLitePoolData : DbPoolData<SQLiteConnectionData>
{
    internal SQLitePoolData(int maxPoolSize, TimeSpan connectTimeout,
        string path, string key, int openFlags, int busyMilliseconds)
        : base(maxPoolSize, connectTimeout)
    {
        m_path = path;
        m_key = key;
        m_openFlags = openFlags;
        m_busyMilliseconds = busyMilliseconds;
        m_rwLock = new ReaderWriterLockSlim();
    }

    protected override string GetDbPath()
    {
        return m_path;
    }

    protected override SQLiteConnectionData OpenDb(bool create)
    {
        SQLitePCL.sqlite3 db;
        // The create flag is added only on request, so a plain open of a missing file fails
        // instead of making an empty database.
        var result = SQLitePCL.raw.sqlite3_open_v2(m_path, out db,
            create ? (m_openFlags | SQLitePCL.raw.SQLITE_OPEN_CREATE) : m_openFlags, null);
        if (result == SQLitePCL.raw.SQLITE_OK)
        {
            result = SetKey(db);
        }
        IReadOnlyCollection<SQLiteCustomFunction> functions = null;
        if (result == SQLitePCL.raw.SQLITE_OK)
        {
            result = LoadCustomFunctions(db, out functions);
        }
        // The handle is closed before throwing, so a failed key or function registration leaves
        // nothing open.
        if (result != SQLitePCL.raw.SQLITE_OK)
        {
            SafeNativeMethods.SQLiteClose(db);
            throw new SQLiteException(result, "Cannot open database " + m_path);
        }
        // Lets SQLite retry a locked file for this long: 5000 means up to five seconds before
        // SQLITE_BUSY.
        SQLitePCL.raw.sqlite3_busy_timeout(db, m_busyMilliseconds);
        return new SQLiteConnectionData(db, functions, m_rwLock);
    }

    private int SetKey(SQLitePCL.sqlite3 db)
    {
        if (string.IsNullOrEmpty(m_key))
        {
            return SQLitePCL.raw.SQLITE_OK;
        }
        if (_hasSetKey && (m_openFlags & SQLitePCL.raw.SQLITE_OPEN_SHAREDCACHE) > 0)
        {
            return SQLitePCL.raw.SQLITE_OK;
        }
        string key = m_key.Replace("'", "''");
        int result = SQLitePCL.raw.sqlite3_exec(db, "PRAGMA key = '" + key + "';");
        if (result == SQLitePCL.raw.SQLITE_OK)
        {
            _hasSetKey = true;
        }
        return result;
    }

    /// <summary>
    /// Registers functions in order and stops at the first failing code, which it returns. The
    /// collection is output even when registration fails.
    /// </summary>
    private int LoadCustomFunctions(SQLitePCL.sqlite3 db,
        out IReadOnlyCollection<SQLiteCustomFunction> functions)
    {
        functions = SQLiteCustomFunction.CreateFunctions();
        var result = SQLitePCL.raw.SQLITE_OK;
        foreach (var function in functions)
        {
            result = function.Register(db);
            if (result != SQLitePCL.raw.SQLITE_OK)
            {
                break;
            }
        }
        return result;
    }

    protected override void CloseDb(SQLiteConnectionData value)
    {
        if (value != null)
        {
            SafeNativeMethods.SQLiteClose(value.Db);
        }
    }

    [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // A command still running on another thread (a sync at logout) ends before its lock goes;
            // a second Dispose racing this one may already have taken the lock away. A command that
            // began to wait for the lock meanwhile (a picture sync after the last sync) keeps it: the
            // lock is left to the collector and the command's handle is closed when it comes back.
            var rwLock = m_rwLock;
            try
            {
                // Waits up to the busy timeout for current holders to leave, then releases at
                // once. The lock is disposed whether or not the wait succeeded. Disposing a lock
                // still held throws SynchronizationLockException, and one already disposed throws
                // ObjectDisposedException; both are ignored here.
                if (rwLock?.TryEnterWriteLock(m_busyMilliseconds) == true)
                    rwLock.ExitWriteLock();
                UsefulExtensions.ThreadSafeDispose(ref m_rwLock);
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SynchronizationLockException)
            {
            }
        }
        base.Dispose(disposing);
    }

    private string m_path;
    private string m_key;
    private int m_openFlags;
    private int m_busyMilliseconds;
    private ReaderWriterLockSlim m_rwLock;

    private bool _hasSetKey = false;
}

}
