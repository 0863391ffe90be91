/*
 * Runs SQL text on a SQLite connection through SQLitePCL prepared statements. DoPrepare compiles
 * CommandText into an array of statements kept in m_statements. Each execution binds parameters by
 * name into every statement and steps all but the last for their side effects. It then treats the
 * last statement as a non-query, a scalar or a reader. Without a transaction, preparing and
 * stepping hold the connection's read lock; with a transaction, no lock is taken here. Compiled
 * statements are finalized when the command is re-prepared or disposed, and when a reader takes
 * them over.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Threading;

using WelriVio.Utility;
using TypeCode = WelriVio.Utility.TypeCode;

namespace WelriVio.Database.SQLite
{

internal class SQLiteCommand : DbCommand
{
    /// <summary>
    /// A null transaction means each prepare and step takes the connection's read lock.
    /// </summary>
    internal SQLiteCommand(SQLiteConnection parent, DbTransaction transaction, ILogger logger,
        bool traceFlag)
        : base(logger, traceFlag)
    {
        if (parent == null) { throw new ArgumentNullException("parent"); }
        m_parent = parent;
        m_transaction = transaction;
        m_statements = null;
    }

    internal void DisposeReader(SQLiteDataReader reader)
    {
        this.ReaderDisposed(reader);
    }

    private void FinalizeStatements()
    {
        // Exchange takes the array and clears the field in one step, so concurrent callers cannot
        // finalize the same array twice.
        SQLiteHelper.FinalizeStatements(Interlocked.Exchange(ref m_statements, null), false);
    }

    public override DbConnection Connection
    {
        get { return m_parent; }
    }

    public override DbTransaction Transaction
    {
        get { return m_transaction; }
    }

    protected override DbParameter NewParameter(string id, TypeCode parameterCode,
        IMetaEnumeration enumeration, int valueIndex)
    {
        return new SQLiteParameter(id, parameterCode, enumeration, valueIndex);
    }

    /// <summary>
    /// Only the disposing path unregisters the command from the connection, and Exchange makes that
    /// happen once. Statements are finalized on both the disposing and the finalizer path.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            var conn = Interlocked.Exchange(ref m_parent, null);
            if (conn != null)
            {
                conn.DisposeCommand(this);
            }
        }
        FinalizeStatements();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Earlier statements are finalized before the field is replaced. The method returns false when
    /// it prepared under the read lock without a transaction. It returns true when it prepared
    /// inside a transaction, and only that lock-free path skips the trace.
    /// </summary>
    protected override bool DoPrepare()
    {
        var exchanged = true;
        var conn = m_parent;
        if (conn == null) { throw new ObjectDisposedException("SQLiteCommand"); }
        FinalizeStatements();
        if (m_transaction == null)
        {
            conn.EnterReadLock();
            try
            {
                m_statements = conn.PrepareCommand(CommandText);
                if (TraceFlag)
                {
                    Logger.Trace(ToString(false));
                }
                exchanged = false;
            }
            finally
            {
                conn.ExitReadLock();
            }
        }
        else
        {
            m_statements = conn.PrepareCommand(CommandText);
        }
        return exchanged;
    }

    /// <summary>
    /// Drops the compiled statements as well, so the next execution must compile CommandText again.
    /// </summary>
    protected override void NeedPrepare()
    {
        base.NeedPrepare();
        FinalizeStatements();
    }

    private void BindParameters()
    {
        var statements = m_statements;
        if (statements != null)
        {
            if (Parameters.Any(x => (x != null)))
            {
                foreach (var statement in statements)
                {
                    if (statement != null)
                    {
                        foreach (var parameter in Parameters)
                        {
                            if (parameter != null)
                            {
                                var index = SQLitePCL.raw.sqlite3_bind_parameter_index(statement,
                                    parameter.Name);
                                if (index > 0)
                                {
                                    this.BindParameter(statement, parameter, index);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
        "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void BindParameter(SQLitePCL.sqlite3_stmt statement, DbParameter p, int index)
    {
        var result = 0;
        if (p.Value == null)
        {
            result = SQLitePCL.raw.sqlite3_bind_null(statement, index);
        }
        else
        {
            var valueCode = p.ValueCode;
            switch (valueCode)
            {
            case TypeCode.Int16:
                result = SQLitePCL.raw.sqlite3_bind_int(statement, index, (short)p.Value);
                break;
            case TypeCode.Int32:
                result = SQLitePCL.raw.sqlite3_bind_int(statement, index, (int)p.Value);
                break;
            case TypeCode.Int64:
                result = SQLitePCL.raw.sqlite3_bind_int64(statement, index, (long)p.Value);
                break;
            case TypeCode.Boolean:
                result = SQLitePCL.raw.sqlite3_bind_int(statement, index, (bool)p.Value ? 1 : 0);
                break;
            case TypeCode.ByteArray:
                byte[] data = ((byte[])p.Value);
                result = SQLitePCL.raw.sqlite3_bind_blob(statement, index, data);
                break;
            case TypeCode.DateTime:
                result = SQLitePCL.raw.sqlite3_bind_int64(statement, index,
                    ((DateTime)p.Value).Ticks);
                break;
            case TypeCode.Decimal:
                result = SQLitePCL.raw.sqlite3_bind_double(statement, index,
                    (double)((decimal)p.Value));
                break;
            case TypeCode.Double:
                result = SQLitePCL.raw.sqlite3_bind_double(statement, index, (double)p.Value);
                break;
            case TypeCode.Guid:
                var guid = ((Guid)p.Value).ToString("D");
                result = SQLitePCL.raw.sqlite3_bind_text(statement, index, guid);
                break;
            case TypeCode.String:
            case TypeCode.XmlDocument:
            case TypeCode.Enumeration:
                var str = (string)p.Value;
                result = SQLitePCL.raw.sqlite3_bind_text(statement, index, str);
                break;
            default:
                BindParameterError(p,
                    new SQLiteException("valueCode not supported"));
                break;
            }
        }
        // Any non-OK bind code is reported once through BindParameterError, wrapped in a
        // SQLiteException that carries the code.
        if (result != SQLitePCL.raw.SQLITE_OK)
        {
            BindParameterError(p, new SQLiteException(result));
        }
    }

    /// <summary>
    /// A null array means the command is unprepared or disposed. Only the last statement's change
    /// count is returned: after "UPDATE a...; UPDATE b..." touching 3 and 2 rows, the result is 2.
    /// </summary>
    protected override int DoExecuteNonQuery()
    {
        var conn = m_parent;
        var statements = m_statements;

        if ((statements == null) || (conn == null))
        {
            throw new ObjectDisposedException("SQLiteCommand");
        }
        this.BindParameters();
        var finalStatement = ExecuteInitialStatements(conn, statements);
        return ExecuteStatement(conn, finalStatement, true);
    }

    /// <summary>
    /// Steps every statement except the last and returns the last one unstepped. A null or empty
    /// array yields null.
    /// </summary>
    private SQLitePCL.sqlite3_stmt ExecuteInitialStatements(SQLiteConnection parent,
        SQLitePCL.sqlite3_stmt[] statements)
    {
        SQLitePCL.sqlite3_stmt finalStatement = null;
        if ((parent != null) && (statements != null) && (statements.Length > 0))
        {
            var count = statements.Length - 1;
            for (var i = 0; i < count; ++i)
            {
                this.ExecuteStatement(parent, statements[i], false);
            }
            finalStatement = statements[count];
        }
        return finalStatement;
    }

    /// <summary>
    /// The variable named transactional is true when there is no transaction, and only then is the
    /// read lock taken. The statement is stepped once and must finish with SQLITE_DONE, so a
    /// statement that returns a row throws. The change count is read before the reset, and the
    /// reset lets the statement run again.
    /// </summary>
    private int ExecuteStatement(SQLiteConnection parent, SQLitePCL.sqlite3_stmt statement,
        bool getChanges)
    {
        var result = 0;
        if ((statement != null) && (parent != null))
        {
            var transactional = m_transaction == null;
            if (transactional)
            {
                parent.EnterReadLock();
            }
            try
            {
                var retVal = SQLitePCL.raw.sqlite3_step(statement);
                if (getChanges && (retVal == SQLitePCL.raw.SQLITE_DONE))
                {
                    result = parent.GetChanges();
                }
                SQLitePCL.raw.sqlite3_reset(statement);
                if (retVal != SQLitePCL.raw.SQLITE_DONE)
                {
                    throw new SQLiteException(retVal, parent.GetErrorMessage());
                }
            }
            finally
            {
                if (transactional)
                {
                    parent.ExitReadLock();
                }
            }
        }
        return result;
    }

    /// <summary>
    /// After the leading statements run, the array is detached from the command, but only if no
    /// other call has replaced it. It is then passed to SQLiteHelper.FinalizeStatements with true,
    /// while the last statement goes to the new reader. NeedPrepare makes the next execution
    /// compile afresh. If NeedPrepare throws, the finally block disposes the reader, because retVal
    /// is still set. SQL with no statements returns null.
    /// </summary>
    protected override DbDataReader DoExecuteReader(string sql)
    {
        var conn = m_parent;
        var statements = m_statements;

        if ((statements == null) || (conn == null))
        {
            throw new ObjectDisposedException("SQLiteCommand");
        }
        BindParameters();
        var finalStatement = ExecuteInitialStatements(conn, statements);

        DbDataReader result = null;
        if (finalStatement != null)
        {
            Interlocked.CompareExchange(ref m_statements, null, statements);
            SQLiteHelper.FinalizeStatements(statements, true);
            DbDataReader retVal = null;
            try
            {
                retVal = new SQLiteDataReader(conn, this, finalStatement, Logger, TraceFlag,
                    sql, m_transaction);
                NeedPrepare();
                result = retVal;
                retVal = null;
            }
            finally
            {
                retVal?.Dispose();
            }
        }
        return result;
    }

    /// <summary>
    /// Returns only the first column of the first row, as a string, long, double or byte array. A
    /// NULL value, or any other column type, gives null. Integers always come back as long, so
    /// count(*) returns a boxed long. If the step yields no row, it throws, even for a SELECT that
    /// simply matched nothing. Rows after the first are not read.
    /// </summary>
    protected override object DoExecuteScalar()
    {
        var conn = m_parent;
        var statements = m_statements;

        if ((statements == null) || (conn == null))
        {
            throw new ObjectDisposedException("SQLiteCommand");
        }
        this.BindParameters();
        var statement = ExecuteInitialStatements(conn, statements);
        if (statement == null)
        {
            return null;
        }
        object result = null;
        var transactional = m_transaction == null;
        if (transactional)
        {
            conn.EnterReadLock();
        }
        try
        {
            var retVal = SQLitePCL.raw.sqlite3_step(statement);
            if (retVal == SQLitePCL.raw.SQLITE_ROW)
            {
                switch (SQLitePCL.raw.sqlite3_column_type(statement, 0))
                {
                case SQLitePCL.raw.SQLITE_TEXT:
                    result = SQLitePCL.raw.sqlite3_column_text(statement, 0).utf8_to_string();
                    break;
                case SQLitePCL.raw.SQLITE_INTEGER:
                    result = SQLitePCL.raw.sqlite3_column_int64(statement, 0);
                    break;
                case SQLitePCL.raw.SQLITE_FLOAT:
                    result = SQLitePCL.raw.sqlite3_column_double(statement, 0);
                    break;
                case SQLitePCL.raw.SQLITE_BLOB:
                    result = SQLitePCL.raw.sqlite3_column_blob(statement, 0).ToArray();
                    break;
                }
            }
            SQLitePCL.raw.sqlite3_reset(statement);

            if (retVal != SQLitePCL.raw.SQLITE_ROW)
            {
                throw new SQLiteException(retVal, conn.GetErrorMessage());
            }
        }
        finally
        {
            if (transactional)
            {
                conn.ExitReadLock();
            }
        }
        return result;
    }

    protected override bool ValidateParameter(DbParameter parameter)
    {
        // Accepts only SQLiteParameter instances, the type that NewParameter creates.
        return (parameter != null) && (parameter is SQLiteParameter);
    }

    /// <summary>
    /// Cleared by Dispose. Execution treats a null value as disposed.
    /// </summary>
    private SQLiteConnection m_parent;

    private DbTransaction m_transaction;

    /// <summary>
    /// Null when unprepared, after finalization, or once a reader has taken the statements.
    /// </summary>
    private SQLitePCL.sqlite3_stmt[] m_statements;
}

}
