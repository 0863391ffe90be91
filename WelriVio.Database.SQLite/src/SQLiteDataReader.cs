/*
 * Forward-only reader over one prepared SQLite statement: DoRead steps it row by row, and the Do*
 * accessors read columns of the current row through the raw SQLite API. Outside a transaction the
 * first DoRead takes the connection's read lock, which is held across all rows until Dispose
 * releases it; Dispose also finalizes the statement and reports itself to the owning command.
 */
using WelriVio.Utility;
using SQLitePCL;
using System;
using System.Data.Common;
using System.Threading;

namespace WelriVio.Database.SQLite
{
   internal class SQLiteDataReader : DbDataReader
   {
      private SQLiteConnection m_connection;

      private SQLiteCommand m_command;

      /// <summary>
      /// Non-null means the statement runs inside that transaction, whose DoStart already holds the
      /// connection's write lock, so no read lock is taken.
      /// </summary>
      private DbTransaction m_transaction;

      private sqlite3_stmt m_statement;

      /// <summary>
      /// Set only when DoRead entered the read lock, so Dispose exits exactly what was entered.
      /// </summary>
      private bool m_gotLock;

      /// <summary>
      /// Connection and command are required; statement is not checked, and a null statement makes
      /// DoRead return false and every accessor throw ObjectDisposedException.
      /// </summary>
      internal SQLiteDataReader(SQLiteConnection connection, SQLiteCommand command, sqlite3_stmt statement, ILogger logger, bool traceFlag, string sql, DbTransaction transaction) :
         base(logger, traceFlag, sql)
      {
         if (connection == null)
            throw new ArgumentNullException("connection");
         if (command == null)
            throw new ArgumentNullException("command");
         m_connection = connection;
         m_command = command;
         m_statement = statement;
         m_transaction = transaction;
      }
   
      #region Dispose pattern

      protected override void Dispose(bool disposing)
      {
         // Swapped out atomically so the statement is finalized once even if Dispose runs twice;
         // this happens on the finalizer path too, while the lock and the command are touched only
         // when disposing.
         var stat = Interlocked.Exchange(ref m_statement, null);
         if (stat != null)
            raw.sqlite3_finalize(stat);
         if (disposing)
         {
            var connection = Interlocked.Exchange(ref m_connection, null);
            if ((connection != null) && m_gotLock)
               connection.ExitReadLock();
            var command = Interlocked.Exchange(ref m_command, null);
            if (command != null)
               command.DisposeReader(this);
         }
         base.Dispose(disposing);
      }
      
      #endregion

      #region Reader members

      /// <summary>
      /// Returns false without error once disposed. SQLITE_ROW means a row is ready and SQLITE_DONE
      /// means the end; any other code, such as SQLITE_BUSY, throws SQLiteException with the
      /// connection's message. The read lock is entered before the first step and kept for later
      /// rows.
      /// </summary>
      protected override bool DoRead()
      {
         var conn = m_connection;
         var stat = m_statement;
         var retval = false;
         if ((stat != null) && (conn != null))
         {
            // the SELECT command requires a read lock, unless we are in the
            // middle of a transaction, in which case we need to ignore it
            if ((m_transaction == null) && !m_gotLock)
            {
               conn.EnterReadLock();
               m_gotLock = true;
            }

            var ret = raw.sqlite3_step(stat);
            switch (ret)
            {
               case raw.SQLITE_DONE:
                  break;
               case raw.SQLITE_ROW:
                  retval = true;
                  break;
               default:
                  throw new SQLiteException(ret, conn.GetErrorMessage());
            }
         }
         return retval;
      }

      protected override bool DoIsDBNull(int i)
      {
         // Each accessor copies the field once so the null check and the native call use the same
         // reference.
         var stat = m_statement;
         if (stat == null)
            throw new ObjectDisposedException("SQLiteDataReader");
         return raw.sqlite3_column_type(stat, i) == raw.SQLITE_NULL;
      }

      protected override bool DoGetBool(int i)
      {
         var stat = m_statement;
         if (stat == null)
            throw new ObjectDisposedException("SQLiteDataReader");
         // Any nonzero integer is true: 2 and -1 both give true.
         return raw.sqlite3_column_int(stat, i) != 0;
      }

      protected override byte[] DoGetBytes(int i)
      {
         var stat = m_statement;
         if (stat == null)
            throw new ObjectDisposedException("SQLiteDataReader");
         // ToArray copies the blob out of SQLite's buffer, which is only valid until the next
         // step.
         return raw.sqlite3_column_blob(stat, i).ToArray();
      }

      protected override DateTime DoGetDateTime(int i)
      {
         var stat = m_statement;
         if (stat == null)
            throw new ObjectDisposedException("SQLiteDataReader");
         // The column holds .NET ticks, as the custom date functions return; the result has
         // DateTimeKind.Unspecified.
         return new DateTime(raw.sqlite3_column_int64(stat, i));
      }

      protected override long DoGetInt64(int i)
      {
         var stat = m_statement;
         if (stat == null)
            throw new ObjectDisposedException("SQLiteDataReader");
         return raw.sqlite3_column_int64(stat, i);
      }

      protected override string DoGetString(int i)
      {
         var stat = m_statement;
         if (stat == null)
            throw new ObjectDisposedException("SQLiteDataReader");
         return raw.sqlite3_column_text(stat, i).utf8_to_string();
      }

      protected override double DoGetDouble(int i)
      {
         var stat = m_statement;
         if (stat == null)
            throw new ObjectDisposedException("SQLiteDataReader");
         return raw.sqlite3_column_double(stat, i);
      }

      protected override int DoFieldCount()
      {
         var stat = m_statement;
         if (stat == null)
            throw new ObjectDisposedException("SQLiteDataReader");
         return raw.sqlite3_column_count(stat);
      }

      protected override Type DoGetFieldType(int i)
      {
         var stat = m_statement;
         if (stat == null)
            throw new ObjectDisposedException("SQLiteDataReader");
         // Based on the storage class of the value in the current row, not the declared column
         // type, so it can differ between rows; NULL yields a null Type.
         switch (raw.sqlite3_column_type(stat, i))
         {
            case raw.SQLITE_TEXT:
               return typeof(string);
            case raw.SQLITE_INTEGER:
               return typeof(long);
            case raw.SQLITE_FLOAT:
               return typeof(double);
            case raw.SQLITE_BLOB:
               return typeof(byte[]);
            case raw.SQLITE_NULL:
               return null;
            default:
               throw new ArgumentOutOfRangeException("i");
         }
      }

      protected override object DoGetValue(int i)
      {
         var stat = m_statement;
         if (stat == null)
            throw new ObjectDisposedException("SQLiteDataReader");
         // NULL comes back as null rather than DBNull.Value.
         switch (raw.sqlite3_column_type(stat, i))
         {
            case raw.SQLITE_TEXT:
               return raw.sqlite3_column_text(stat, i).utf8_to_string();
            case raw.SQLITE_INTEGER:
               return raw.sqlite3_column_int64(stat, i);
            case raw.SQLITE_FLOAT:
               return raw.sqlite3_column_double(stat, i);
            case raw.SQLITE_BLOB:
               return raw.sqlite3_column_blob(stat, i).ToArray();
            case raw.SQLITE_NULL:
               return null;
            default:
               throw new ArgumentOutOfRangeException("i");
         }
      }

      protected override decimal DoGetDecimal(int i)
      {
         var stat = m_statement;
         if (stat == null)
            throw new ObjectDisposedException("SQLiteDataReader");
         // Goes through double, so precision beyond a double's is lost before the decimal cast.
         return (decimal)raw.sqlite3_column_double(stat, i);
      }

      protected override int DoGetInt32(int i)
      {
         var stat = m_statement;
         if (stat == null)
            throw new ObjectDisposedException("SQLiteDataReader");
         return raw.sqlite3_column_int(stat, i);
      }

      protected override short DoGetInt16(int i)
      {
         var stat = m_statement;
         if (stat == null)
            throw new ObjectDisposedException("SQLiteDataReader");
         // Narrowing cast: in an unchecked context 70000 becomes 4464.
         return (short)raw.sqlite3_column_int(stat, i);
      }

      protected override Guid DoGetGuid(int i)
      {
         var stat = m_statement;
         if (stat == null)
            throw new ObjectDisposedException("SQLiteDataReader");
         // Expects text in hyphenated "D" form, 32 hex digits in five groups; other text makes
         // ParseExact throw FormatException.
         return Guid.ParseExact(raw.sqlite3_column_text(stat, i).utf8_to_string(), "D");
      }

      #endregion
   }
}
