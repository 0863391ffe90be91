/*
 * A database connection that borrows a native SQLite handle from a SQLiteConnectionPool keyed by
 * connection string. It returns that handle to the pool on dispose. Settings come from the parsed
 * connection string: data source, password, pool limits and timeouts. The transaction timeout
 * bounds every wait on the shared read/write lock used by commands. Open, status, create and drop
 * all acquire the handle through GetDbConnection. Commands and transactions can be created only
 * while a handle is held.
 */
using System;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

using WelriVio.Utility;

namespace WelriVio.Database.SQLite
{

internal class SQLiteConnection : DbConnection
{
    /// <summary>
    /// TransactionTimeout is read as seconds: a value of 30 lets a lock wait last 30 seconds before
    /// SQLITE_BUSY is raised.
    /// </summary>
    internal SQLiteConnection(SQLiteFactory factory, string connectionString,
        SQLiteConnectionPool pool, IMapEnumeration enumMapper, ILogger logger, bool traceFlag)
        : base(logger, traceFlag, enumMapper)
    {
        if (factory == null) { throw new ArgumentNullException("factory"); }
        if (String.IsNullOrEmpty(connectionString))
        {
            throw new ArgumentNullException("connectionString");
        }
        if (pool == null) { throw new ArgumentNullException("pool"); }
        m_factory = factory;
        m_builder = new SQLiteConnectionStringBuilder
        {
            ConnectionString = connectionString
        };
        m_pool = pool;
        m_db = null;
        m_timeout = TimeSpan.FromSeconds(m_builder.TransactionTimeout);
    }

    internal void DisposeCommand(SQLiteCommand command)
    {
        this.CommandDisposed(command);
    }

    internal void DisposeTransaction(SQLiteTransaction transaction)
    {
        this.TransactionDisposed(transaction);
    }

    public override string ConnectionString
    {
        get { return m_builder.ConnectionString; }
    }

    protected override void DoOpen()
    {
        var pool = m_pool;
        if (pool == null) { throw new ObjectDisposedException("SQLiteConnection"); }
        this.GetDbConnection(pool, false);
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    protected override DbStatus DoStatus()
    {
        var pool = m_pool;
        if (pool == null) { throw new ObjectDisposedException("SQLiteConnection"); }
        if ((m_db != null) || (pool.PoolDataExists(ConnectionString)))
        {
            return DbStatus.IsOpen;
        }
        if (!DataSourceHelper.Instance.FileExists(m_builder.DataSource))
        {
            return DbStatus.Nonexistent;
        }
        try
        {
            this.GetDbConnection(pool, false);
            if (m_db != null)
            {
                if (!String.IsNullOrEmpty(m_builder.Password))
                {
                    using (var cmd = this.CreateCommand())
                    {
                        try
                        {
                            cmd.CommandText = "SELECT count(*) FROM sqlite_master;";
                            cmd.ExecuteScalar();
                        }
                        catch (Exception)
                        {
                            return DbStatus.NotEncrypted;
                        }
                    }
                }
                return DbStatus.IsOpen;
            }
        }
        catch (SQLiteException)
        {
        }
        return DbStatus.IsClosed;
    }

    /// <summary>
    /// Refuses to run while open. It deletes any existing file through DoDrop and then opens with
    /// the create flag set.
    /// </summary>
    protected override void DoCreate()
    {
        if (m_db != null)
        {
            throw new SQLiteException("Cannot create an open database");
        }
        this.DoDrop();
        var pool = m_pool;
        if (pool == null) { throw new ObjectDisposedException("SQLiteConnection"); }
        this.GetDbConnection(pool, true);
    }

    protected override void DoDrop()
    {
        if (m_db != null)
        {
            throw new SQLiteException("Cannot drop an open database");
        }
        var pool = m_pool;
        if (pool == null) { throw new ObjectDisposedException("SQLiteConnection"); }

            // The pooled handles for this connection string are cleared first, so no idle handle
            // holds the file while it is deleted.
            pool.ClearConnection(m_builder.ConnectionString);
            // ConfigureAwait(false) stops the wait from needing the captured context, and
            // GetResult blocks until the delete has finished.
            var task = DataSourceHelper.Instance.DeleteFileAsync(m_builder.DataSource)
                .ConfigureAwait(false);
            task.GetAwaiter().GetResult();
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    internal string GetErrorMessage()
    {
        var db = m_db;
        if (db == null)
        {
            return string.Empty;
        }
        else
        {
            return SQLitePCL.raw.sqlite3_errmsg(db.Db).utf8_to_string();
        }
    }

    internal int GetChanges()
    {
        var db = m_db;
        if (db == null)
        {
            return 0;
        }
        else
        {
            return SQLitePCL.raw.sqlite3_changes(db.Db);
        }
    }

    internal SQLitePCL.sqlite3_stmt[] PrepareCommand(string query)
    {
        var db = m_db;
        if (db == null)
        {
            throw new ObjectDisposedException("SQLiteConnection");
        }
        return SQLiteHelper.PrepareCommand(db.Db, query);
    }

    /// <summary>
    /// Waits up to m_timeout and throws SQLITE_BUSY on expiry. With no handle or no lock it does
    /// nothing. As ReaderWriterLockSlim requires, each enter must be paired with its exit on the
    /// same thread.
    /// </summary>
    internal void EnterReadLock()
    {
        var db = m_db;
        if ((db != null) && (db.RwLock != null) && (!db.RwLock.TryEnterReadLock(m_timeout)))
        {
            throw new SQLiteException(SQLitePCL.raw.SQLITE_BUSY, "Local database read timeout");
        }
    }

    internal void ExitReadLock()
    {
        var db = m_db;
        if ((db != null) && (db.RwLock != null))
        {
            db.RwLock.ExitReadLock();
        }
    }

    internal void EnterWriteLock()
    {
        var db = m_db;
        if ((db != null) && (db.RwLock != null) && (!db.RwLock.TryEnterWriteLock(m_timeout)))
        {
            throw new SQLiteException(SQLitePCL.raw.SQLITE_BUSY, "Local database write timeout");
        }
    }

    internal void ExitWriteLock()
    {
        var db = m_db;
        if ((db != null) && (db.RwLock != null))
        {
            db.RwLock.ExitWriteLock();
        }
    }

    /// <summary>
    /// Does nothing when a handle is already held. The pool calls the lambda to build pool data
    /// from this connection's settings, and it ignores the key. A logger is passed only while
    /// tracing.
    /// </summary>
    private void GetDbConnection(SQLiteConnectionPool pool, bool create)
    {
        if (m_db == null)
        {
            m_db = pool.GetConnection(ConnectionString,
                key => m_builder.CreatePoolData(),
                create, TraceFlag ? Logger : null);
        }
    }

    protected override DbTransaction NewTransaction()
    {
        if (m_db == null)
        {
            throw new SQLiteException("Database must be open");
        }
        return new SQLiteTransaction(this, Logger, TraceFlag);
    }

    protected override DbCommand NewCommand(DbTransaction transaction)
    {
        if (m_db == null)
        {
            throw new SQLiteException("Database must be open");
        }
        return new SQLiteCommand(this, transaction, Logger, TraceFlag);
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage",
        "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "m_db",
        Justification = "Handled on the SQLiteConnectionPool")]
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            var factory = Interlocked.Exchange(ref m_factory, null);
            if (factory != null)
            {
                factory.DisposeConnection(this);
            }
        }
        var db = Interlocked.Exchange(ref m_db, null);
        if (db != null)
        {
            var pool = m_pool;
            if (pool != null && disposing)
            {
                pool.ReturnConnection(m_builder.ConnectionString, db,
                    TraceFlag ? Logger : null);
            }
            else
            {
                SafeNativeMethods.SQLiteClose(db.Db);
            }
        }
        base.Dispose(disposing);
    }

    private SQLiteFactory m_factory;

    private SQLiteConnectionPool m_pool;

    private SQLiteConnectionStringBuilder m_builder;

    private SQLiteConnectionData m_db;

    private TimeSpan m_timeout;
}

}
