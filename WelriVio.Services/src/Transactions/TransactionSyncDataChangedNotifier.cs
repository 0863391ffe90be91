/*
 * Republishes sync results to the application: each ended sync with a non-empty change set becomes
 * a DataChangedEvent tagged with the source "Sync" on the event aggregator.
 */
using WelriVio.AppData;
using WelriVio.Utility;
using Prism.Events;

namespace WelriVio.Services.Transactions
{
    public sealed class TransactionSyncDataChangedNotifier : TransactionSyncEventWatcher
    {
        private readonly IEventAggregator _eventAggregator;

        public TransactionSyncDataChangedNotifier(ILogger logger, ITransactionSyncService service,
            IEventAggregator eventAggregator) : base(logger, service, ThreadOption.BackgroundThread)
        {
            _eventAggregator = eventAggregator;
        }

        protected override void OnSyncEvent(TransactionSyncEventArgs e)
        {
            // Other event types and empty change sets publish nothing, so listeners hear only of
            // actual changes.
            if (e.EventType == SyncEventType.SyncEnded && !e.SyncChangeSet.IsEmpty)
            {
                var eventArgs = new DataChangedEventArgs(e.SyncChangeSet, "Sync");
                _eventAggregator.GetEvent<DataChangedEvent>().Publish(eventArgs);
            }
        }
    }
}
