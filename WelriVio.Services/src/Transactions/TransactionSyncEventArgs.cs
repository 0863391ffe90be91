using WelriVio.Data;
using WelriVio.Services.Sync;
using System;

namespace WelriVio.Services.Transactions
{
    /// <summary>
    /// Event arguments for sync service events.
    /// </summary>
    public class TransactionSyncEventArgs : EventArgs
    {
        /// <summary>
        /// Stays null when no change set is passed in. SyncChangeSet then creates an empty one on
        /// first read, so readers never get null.
        /// </summary>
        private DataChangeSet _syncChangeSet;

        /// <summary>
        /// <see cref="SyncServiceStatus"/> instance containing the sync service status.
        /// </summary>
        public SyncServiceStatus ServiceStatus { get; }

        /// <summary>
        /// <see cref="EventType"/> indicating the type of sync event.
        /// </summary>
        public SyncEventType EventType { get; }

        /// <summary>
        /// <see cref="TraceType"/> indicating the trace type of the sync event.
        /// </summary>
        public SyncTraceType? TraceType { get; }

        /// <summary>
        /// Name of the last updated table, or null if not applicable.
        /// </summary>
        public string LastUpdatedTable { get; }

        /// <summary>
        /// Current Counter for the running sync, or null if no sync is running.
        /// </summary>
        public string Counter { get; }

        /// <summary>
        /// Data update and error data received from the sync. All the changes where applied to the local database already.
        /// </summary>
        public DataChangeSet SyncChangeSet
            => _syncChangeSet ?? (_syncChangeSet = new DataChangeSet());

        /// <summary>
        /// Creates a new TransactionSyncEventArgs instance.
        /// </summary>
        public TransactionSyncEventArgs(
            SyncServiceStatus serviceStatus,
            SyncEventType eventType, SyncTraceType? traceType,
            DataChangeSet syncChangeSet, string lastUpdatedTable,
            string counter)
        {
            // Only the status is required. The event type, trace type, change set, table name and
            // counter may all be absent.
            if (serviceStatus == null)
                throw new ArgumentNullException(nameof(serviceStatus));
            ServiceStatus = serviceStatus;
            EventType = eventType;
            TraceType = traceType;
            // Stored as given, possibly null. The property supplies the empty default lazily.
            _syncChangeSet = syncChangeSet;
            LastUpdatedTable = lastUpdatedTable;
            Counter = counter;
        }
    }

}
