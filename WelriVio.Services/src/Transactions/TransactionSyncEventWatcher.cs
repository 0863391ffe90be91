using System;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.Utility;
using Prism.Events;

namespace WelriVio.Services.Transactions
{
	/// <summary>
	/// Base component that allows the separation of SyncService processing from
	/// event publication. Use this if you want to ensure that the watched event
	/// occurs on a given thread (or via the threadpool).
	/// </summary>
	public abstract class TransactionSyncEventWatcher : Service
	{
		private readonly ThreadOption _threadOption;

		/// <summary>
		/// Gets the watched service
		/// </summary>
		protected ITransactionSyncService Service { get; }

		/// <summary>
		/// Gets the synchronisation context of the UI thread or null during initialisation
		/// </summary>
		/// <remarks>Only available when the watcher is created on the UI thread</remarks>
		protected SynchronizationContext UiContext { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="TransactionSyncEventWatcher"/> class.
		/// </summary>
		/// <param name="logger">Logger component</param>
		/// <param name="service">The service to watch</param>
		/// <param name="threadOption">The thread on which to /dispatch</param>
		protected TransactionSyncEventWatcher(ILogger logger, ITransactionSyncService service, ThreadOption threadOption)
			: base(logger)
		{
			if (service == null)
			{
				throw new ArgumentNullException(nameof(service));
			}

			_threadOption = threadOption;
			Service = service;
			// Captured here because SynchronizationContext.Current is per thread; it is only
			// non-null when the constructor runs on a thread with a context, such as the UI
			// thread.
			UiContext = SynchronizationContext.Current;
			// Fail at construction rather than when the first event is posted, since the UIThread
			// branch calls UiContext.Post and would throw on null.
			if (threadOption == ThreadOption.UIThread && UiContext == null)
				throw new ArgumentException("Service must be created on the UI thread when threadOption is UIThread");
		}

		/// <inheritdoc />
		protected override void OnStart()
		{
			base.OnStart();
			Service.SyncEvent += SyncService_SyncEvent;
		}

		/// <inheritdoc />
		protected override void OnStop()
		{
			// Unsubscribe before base shutdown so no further events reach a stopped watcher.
			Service.SyncEvent -= SyncService_SyncEvent;
			base.OnStop();
		}

		private void SyncService_SyncEvent(object sender, TransactionSyncEventArgs e)
		{
			// Filter runs on the publisher's thread, before any dispatch, so rejected events cost
			// no thread hop.
			if (!MatchSyncEvent(e))
				return;

			switch(_threadOption)
			{
			case ThreadOption.UIThread:
				// Post is asynchronous: the publisher is never blocked by UI work, and handlers
				// may run after the service has moved on.
				UiContext.Post(_ => FireSyncEvent(e), null);
				break;
			case ThreadOption.BackgroundThread:
				// Each event gets its own task, so background handlers can overlap and run out of
				// order.
				Task.Run(() => FireSyncEvent(e));
				break;
			default:
				FireSyncEvent(e);
				break;
			}
		}

		private bool MatchSyncEvent(TransactionSyncEventArgs e)
		{
			try
			{
				return OnMatchSyncEventFilter(e);
			}
			catch (Exception ex)
			{
				// A throwing filter is logged and treated as no match, so one bad filter never
				// breaks the publisher.
				LogException(ex);
				return false;
			}
		}

		/// <summary>
		/// This is called after each event to ascertain that this event is the type of event
		/// being watched for.
		/// </summary>
		/// <param name="e">The event.</param>
		/// <returns></returns>
		protected virtual bool OnMatchSyncEventFilter(TransactionSyncEventArgs e)
		{
			return true;
		}

		private void FireSyncEvent(TransactionSyncEventArgs e)
		{
			try
			{
				OnSyncEvent(e);
			}
			catch (Exception ex)
			{
				// Handler exceptions are logged here because on the UI and background paths
				// nothing else would observe them.
				LogException(ex);
			}
		}

		/// <summary>
		/// This is called after each event to handle the sync event range
		/// </summary>
		protected abstract void OnSyncEvent(TransactionSyncEventArgs e);
	}
}
