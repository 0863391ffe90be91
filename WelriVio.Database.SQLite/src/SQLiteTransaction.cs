/*
 * Exclusive SQLite transaction that holds the connection's write lock from DoStart until Dispose.
 * Start, commit and rollback each run one statement through a command the parent creates for this
 * transaction.
 */
using WelriVio.Utility;
using System;
using System.Data.Common;
using System.Threading;

namespace WelriVio.Database.SQLite
{
   internal class SQLiteTransaction : DbTransaction
   {
      private SQLiteConnection m_parent;

      private bool m_gotLock;

      internal SQLiteTransaction(SQLiteConnection parent, ILogger logger, bool traceFlag)
         : base(logger, traceFlag)
      {
         if (parent == null)
            throw new ArgumentNullException("parent");

         m_parent = parent;
      }

      #region Connection property

      public override DbConnection Connection
      {
         get { return m_parent; }
      }

      #endregion

      #region Transaction Database Methods

      protected override void DoStart()
      {
         // The lock is taken and flagged before BEGIN runs, so if BEGIN throws, Dispose still
         // releases it.
         m_parent.EnterWriteLock();
         m_gotLock = true;
         using (var cmd = m_parent.CreateCommand(this))
         {
            cmd.CommandText = "BEGIN EXCLUSIVE TRANSACTION";
            cmd.ExecuteNonQuery();
         }
      }
      #endregion

      #region Dispose pattern

      protected override void Dispose(bool disposing)
      {
         // base.Dispose runs first, so anything it does on the connection still happens under the
         // write lock.
         base.Dispose(disposing);
         if (disposing)
         {
            // Swapping the parent out makes a second Dispose neither exit the lock again nor
            // report twice.
            var parent = Interlocked.Exchange(ref m_parent, null);
            if (parent != null)
            {
               if (m_gotLock)
                  parent.ExitWriteLock();
               parent.DisposeTransaction(this);
            }
         }
      }
      #endregion

      #region Transaction Database Methods

      protected override void DoCommit()
      {
         // COMMIT ends the exclusive transaction; the write lock stays held until Dispose.
         using (var cmd = m_parent.CreateCommand(this))
         {
            cmd.CommandText = "COMMIT";
            cmd.ExecuteNonQuery();
         }
      }

      protected override void DoRollback()
      {
         using (var cmd = m_parent.CreateCommand(this))
         {
            cmd.CommandText = "ROLLBACK";
            cmd.ExecuteNonQuery();
         }
      }
      #endregion
   }
}
