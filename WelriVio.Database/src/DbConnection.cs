/*
 * Base for a database connection. It wraps the derived Do* operations with error logging and
 * creates commands and transactions through abstract factories. Each command and transaction it
 * creates is kept in a synchronised collection so Dispose can release it. An integer flag changed
 * through Interlocked allows at most one active transaction: BeginTransaction sets it, and
 * TransactionDisposed, called by derived transactions, clears it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using WelriVio.Localization;
using WelriVio.Utility;

namespace WelriVio.Database
{
    public abstract class DbConnection : IDisposable
    {
        private const int TRANSACTION_ACTIVE = 1;
        private const int TRANSACTION_INACTIVE = 0;
        /// <summary>
        /// DbCommand.CreateParameter needs this for enum parameters; when it is null, enum
        /// parameters are refused.
        /// </summary>
        public IMapEnumeration EnumMapper { get; private set; }
        private ICollection<DbTransaction> m_transactions;
        private ICollection<DbCommand> m_commands;
        /// <summary>
        /// Holds TRANSACTION_ACTIVE or TRANSACTION_INACTIVE and changes only through Interlocked.
        /// </summary>
        private int m_transactionDepth;

        public bool TraceFlag { get; set; }
        public abstract string ConnectionString { get; }
        protected abstract DbTransaction NewTransaction();
        protected abstract DbCommand NewCommand(DbTransaction transaction);
        protected abstract void DoOpen();
        protected abstract void DoCreate();
        protected abstract void DoDrop();
        protected abstract DbStatus DoStatus();

        public DbTransaction BeginTransaction()
        {
            // The methods that read this collection treat null as disposed.
            var transactions = m_transactions;
            if (transactions == null)
                throw new ObjectDisposedException("DbConnection");
            
            // Allow only one transaction at a time for now
            if (Interlocked.CompareExchange(ref m_transactionDepth, TRANSACTION_ACTIVE, TRANSACTION_INACTIVE) == TRANSACTION_ACTIVE)
                throw new InvalidOperationException("Transaction already active");

            DbTransaction transaction = null;
            try
            {
                transaction = NewTransaction();
                transaction.Start();
            }
            catch (Exception ex)
            {
                // On failure the partly built transaction is disposed and the flag reset, so a
                // later BeginTransaction can try again.
                Logger.Error(Strings.BeginTransactionError, ex.FormatXml());
                transaction?.Dispose();
                Interlocked.Exchange(ref m_transactionDepth, TRANSACTION_INACTIVE);
                throw;
            }

            // Tracked so that Dispose can dispose it if it is still open.
            if (transaction != null)
                transactions.Add(transaction);
            return transaction;
        }

        public void Open()
        {
            try
            {
                DoOpen();
            }
            catch (Exception ex)
            {
                Logger.Error(Strings.OpenDatabaseError, ex.FormatXml());
                throw;
            }
        }

        public void CreateDatabase()
        {
            try
            {
                DoCreate();
            }
            catch (Exception ex)
            {
                Logger.Error(Strings.CreateDatabaseError, ex.FormatXml());
                throw;
            }
        }

        public void DropDatabase()
        {
            try
            {
                DoDrop();
            }
            catch (Exception ex)
            {
                Logger.Error(Strings.DropDatabaseError, ex.FormatXml());
                throw;
            }
        }
        
        public DbStatus GetStatus()
        {
            try
            {
                return DoStatus();
            }
            catch (Exception ex)
            {
                Logger.Error(Strings.GetDbStatusError, ex.FormatXml());
                throw;
            }
        }

        /// <summary>
        /// A transaction from another connection is refused by reference comparison; null creates a
        /// command without a transaction.
        /// </summary>
        public DbCommand CreateCommand(DbTransaction transaction = null)
        {
            if ((transaction != null) && (transaction.Connection != this))
                throw new ArgumentOutOfRangeException("transaction");
            var commands = m_commands;
            if (commands == null)
                throw new ObjectDisposedException("DbConnection");
            
            DbCommand command;
            try
            {
                command = NewCommand(transaction);
            }
            catch (Exception ex)
            {
                Logger.Error(Strings.NewCommandError, ex.FormatXml());
                throw;
            }

            // Tracked until CommandDisposed or Dispose removes it.
            if (command != null)
                commands.Add(command);
            return command;
        }

        protected DbConnection(ILogger logger, bool traceFlag, IMapEnumeration enumMapper)
        {
            Logger = logger;
            TraceFlag = traceFlag;
            m_transactions = new SynchronisedCollection<DbTransaction>();
            m_commands = new SynchronisedCollection<DbCommand>();
            m_transactionDepth = TRANSACTION_INACTIVE;
            EnumMapper = enumMapper;
        }
        
        ~DbConnection()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected ILogger Logger { get; private set; }

        /// <summary>
        /// Derived transactions call this when disposed so the connection does not reach them
        /// again, and the next transaction may begin.
        /// </summary>
        protected void TransactionDisposed(DbTransaction transaction)
        {
            var transactions = m_transactions;
            if ((transaction != null) && (transactions != null))
                transactions.Remove(transaction);
            // Any non-null transaction clears the flag, even if it was not in the collection.
            if (transaction != null)
                Interlocked.Exchange(ref m_transactionDepth, TRANSACTION_INACTIVE);
        }

        /// <summary>
        /// Called by derived commands when they are disposed; nothing happens when the collection
        /// is null.
        /// </summary>
        protected void CommandDisposed(DbCommand command)
        {
            var commands = m_commands;
            if ((command != null) && (commands != null))
                commands.Remove(command);
        }

        /// <summary>
        /// Commands are disposed before transactions; the finalizer path disposes neither.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                UsefulExtensions.ThreadSafeDisposeAll(ref m_commands);
                UsefulExtensions.ThreadSafeDisposeAll(ref m_transactions);
            }
        }
    }
}
