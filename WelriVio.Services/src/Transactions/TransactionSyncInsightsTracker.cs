using System;
using WelriVio.Utility;

namespace WelriVio.Services.Transactions
{
	/// <summary>
	/// Component that listens to sync events to wrie to insights log
	/// Loosely attached to TransactionSyncService via TransactionSyncEventWatcher
	/// </summary>
	public sealed class TransactionSyncInsightsTracker : TransactionSyncEventWatcher
	{
		private readonly IInsightsLogger _insightsLogger;
		private IDisposable _initializeTrack;

		/// <summary>
		/// Initializes a new instance of the <see cref="TransactionSyncInsightsTracker"/> class.
		/// </summary>
		/// <param name="logger">The logger.</param>
		/// <param name="insightsLogger">The instance of <see cref="IInsightsLogger"/>.</param>
		/// <param name="service">The instance of <see cref="TransactionSyncService" />.</param>
		public TransactionSyncInsightsTracker(ILogger logger, IInsightsLogger insightsLogger, ITransactionSyncService service)
			: base(logger, service, Prism.Events.ThreadOption.PublisherThread)
		{
			_insightsLogger = insightsLogger;
		}

		/// <inheritdoc />
		protected override void OnSyncEvent(TransactionSyncEventArgs e)
		{
			// Start, end and trace events are too frequent to track; every other event type is
			// sent to insights.
			if (e.EventType != SyncEventType.SyncStarted && e.EventType != SyncEventType.SyncEnded && e.EventType != SyncEventType.SyncTrace)
			{
				_insightsLogger.TrackEvent(e.EventType.ToString(), Insights.SystemEventType, null);
			}

			// The timer starts on the first event seen while the service is initializing, whatever
			// its type; the null check keeps one timer per initialization.
			if (Service.IsInitializing && _initializeTrack == null)
			{
				_initializeTrack = _insightsLogger.TrackTime("Initialization");
			}

			// Disposing the tracker records the elapsed time; clearing it lets a later
			// initialization start a fresh timer.
			if (e.EventType == SyncEventType.InitializationEnded && _initializeTrack != null)
			{
				_initializeTrack.Dispose();
				_initializeTrack = null;
			}
		}
	}
}
