/*
 * Tracks a transaction's life in one integer status changed with Interlocked, while subclasses do
 * the provider work in DoStart, DoCommit and DoRollback. Commit runs only when it wins the change
 * from started to committing. Dispose, or the finalizer, marks the transaction done and rolls back
 * if it had started but not committed. Commit and rollback errors are logged and rethrown.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using WelriVio.Localization;
using WelriVio.Utility;

namespace WelriVio.Database
{
	/// <summary>
	/// Base class for database transaction logic; inherit from it
	/// when implementing a transaction for a specific database provider.
	/// </summary>
	public abstract class DbTransaction : IDisposable
	{
		/// <summary>
		/// Example: after Start, a DoCommit that throws leaves status 3, and a later Dispose sees 3
		/// and calls DoRollback.
		/// </summary>
		private const int TRANSACTION_CREATED = 0;
		private const int TRANSACTION_STARTED = 1;
		private const int TRANSACTION_START_COMMIT = 2;
		private const int TRANSACTION_COMMIT_FAILED = 3;
		private const int TRANSACTION_DONE = 4;

		private int m_status;

		public abstract DbConnection Connection { get; }
		protected ILogger Logger { get; private set; }
		protected bool TraceFlag { get; private set; }

		protected DbTransaction(ILogger logger, bool traceFlag)
		{
			m_status = TRANSACTION_CREATED;
			Logger = logger;
			TraceFlag = traceFlag;
		}

		~DbTransaction()
		{
			Dispose(false);
		}

		protected abstract void DoCommit();

		protected abstract void DoRollback();

		[SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1100:DoNotPrefixCallsWithBaseUnlessLocalImplementationExists", Justification = "Reviewed. Suppression is OK here.")]
		public void Commit()
		{
			// Only one caller can win this swap. A call before Start, after Dispose, or after an
			// earlier commit attempt returns without doing anything.
			if (Interlocked.CompareExchange(ref m_status, TRANSACTION_START_COMMIT, TRANSACTION_STARTED) == TRANSACTION_STARTED)
			{
				try
				{
					DoCommit();
					Interlocked.Exchange(ref m_status, TRANSACTION_DONE);
				}
				catch (Exception x)
				{
					Interlocked.Exchange(ref m_status, TRANSACTION_COMMIT_FAILED);
					Logger.Error(Strings.CommitTransactionError, x.FormatXml(false, false));
					throw;
				}
			}
		}

		[SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1502:ElementMustNotBeOnASingleLine", Justification = "Reviewed. Suppression is OK here.")]
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		internal void Start()
		{
			DoStart();
			m_status = TRANSACTION_STARTED;
		}

		protected virtual void Dispose(bool disposing)
		{
			// Swapping to done first makes a second Dispose, or a later finalizer, skip rollback.
			// If Start was never called or DoStart threw, the status stays created and no rollback
			// runs.
			int oldStatus = Interlocked.Exchange(ref m_status, TRANSACTION_DONE);

			if (oldStatus != TRANSACTION_DONE && oldStatus != TRANSACTION_CREATED)
			{
				if (!disposing)
				{
					Logger.Warning(Strings.TransactionNotDisposed);
				}

				try
				{
					DoRollback();
				}
				catch (Exception x)
				{
					Logger.Error(Strings.RollbackTransactionError, x.FormatXml(false, false));
					throw;
				}
			}
		}

		protected virtual void DoStart()
		{
			// Do nothing
		}
	}
}
