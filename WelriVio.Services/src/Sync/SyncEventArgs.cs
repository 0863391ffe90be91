using WelriVio.Data;
using System;

namespace WelriVio.Services.Sync
{
    /// <summary>
    /// Event types that are raised to the UI during the sync process
    /// </summary>
    public enum SyncEventType
    {
        /// <summary>
        /// When the server has requested an initialize of the client as the version of the messages has changed or we have been idle for too long
        /// </summary>
        InitializationRequested,
        /// <summary>
        /// The client has started the local initialize process
        /// </summary>
        InitializationStarted,
        /// <summary>
        /// The client has completed the local initialize process
        /// </summary>
        InitializationEnded,
        /// <summary>
        /// The initialize process failed on this client (e.g. server down or network failure) - this will be retried on the next sync
        /// </summary>
        InitializationFailed,
        /// <summary>
        /// When the client has determined that the client needs initializing and it is waiting to try to do that - errors mean the client cannot be used
        /// </summary>
        InitializationRequired,
        /// <summary>
        /// When a sync request has started on the client
        /// </summary>
        SyncStarted,
        /// <summary>
        /// When the sync request has issued an update which can be shown to the user
        /// </summary>
        SyncTrace,
        /// <summary>
        /// When the sync request has ended
        /// </summary>
        SyncEnded,
        /// <summary>
        /// The client holds a complete initialized database
        /// </summary>
        Initialized,
        Succeeded,
        Failed,
        /// <summary>
        /// The sync was skipped: sync is disabled or the connection is unavailable
        /// </summary>
        Postponed,
        /// <summary>
        /// The sync request in which the client was initialized has ended, so its data is ready
        /// </summary>
        SyncProcessEnded,
        /// <summary>
        /// The server asks an initialized client to initialize again
        /// </summary>
        ReinitializeRecommended,
        Finished = SyncEnded,
        Completed = SyncEnded,
        State = SyncTrace,
        Stopped = SyncProcessEnded
    }

    /// <summary>
    /// Trace types used to identify the current process the sync request is doing - used to show a meaningful progress bar whilst syncing
    /// </summary>
    public enum SyncTraceType
    {
        /// <summary>
        /// No messages to upload during this sync
        /// </summary>
        NoMessagesToUpload,
        /// <summary>
        /// All messages uploaded
        /// </summary>
        UploadedMessages,
        /// <summary>
        /// This sync is uploading messages - with updated count
        /// </summary>
        UploadingMessages,
        /// <summary>
        /// Uploading messages failed
        /// </summary>
        UploadingMessagesFailed,
        /// <summary>
        /// This sync is downloading messages - with update count
        /// </summary>
        DownloadingMessages,
        /// <summary>
        /// The sync has downloaded all messages
        /// </summary>
        DownloadedMessages,
        /// <summary>
        /// This sync is processing the latest downloaded message - with update count
        /// </summary>
        ProcessingMessage,
        /// <summary>
        /// The sync request failed
        /// </summary>
        Exception,
        Uploaded = UploadedMessages,
        Uploading = UploadingMessages,
        UploadingFailed = UploadingMessagesFailed,
        Downloading = DownloadingMessages,
        Downloaded = DownloadedMessages,
        ProcessingMessages = ProcessingMessage
    }

    /// <summary>
    /// The raw event args that are raised to the sender of the event during a sync operation
    /// </summary>
    public class SyncEventArgs : EventArgs
    {
        /// <summary>
        /// The class of event that has been raised
        /// </summary>
        public SyncEventType EventType { get; private set; }

        /// <summary>
        /// The type of trace event that has been raised (only set when a trace event has been raised)
        /// </summary>
        public SyncTraceType? TraceType { get; private set; }

        /// <summary>
        /// The last entity that has been updated - in case we want to show the user something like "Downloading messages for object ID..."  (only set when a trace event has been raised)
        /// </summary>
        public string LastUpdatedTable { get; private set; }

        /// <summary>
        /// Stays null when the constructor is given null; the getter then creates an empty set on
        /// first read.
        /// </summary>
        private DataChangeSet _syncChangeSet;
        /// <summary>
        /// The changed set of entities received during this sync (for a full sync event this will be all entities) - more details can be found on the DataChangeSet class but in essence
        /// this contains the changed entities in the order they were changed on the server so that the UI can show the changed message on the form
        /// </summary>
        public DataChangeSet SyncChangeSet 
        {
            // The lazy creation is not synchronised; two threads reading the first time at once
            // could each build a set, and one of them would be lost.
            get 
            {
                // A null set becomes an empty one here, so callers can always read SyncChangeSet
                // without a null check, for example on non-trace events that carry no changes.
                if (_syncChangeSet == null)
                    _syncChangeSet = new DataChangeSet();
                // The set created on first read is stored and reused, so every later read of the
                // same event args returns the same instance, and changes added by one handler are
                // seen by the next.
                return _syncChangeSet;
            }
        }

        /// <summary>
        /// Constructor for use in UpdateMessage
        /// </summary>
        internal SyncEventArgs(SyncEventType eventType, SyncTraceType? traceType, DataChangeSet syncChangeSet, string lastUpdatedTable)
        {
            // The setters are private and the constructor is internal, so these values are fixed
            // once the event is created.
            EventType = eventType;
            // Null unless the event is a SyncTrace, so readers should check HasValue before using
            // it.
            TraceType = traceType;
            // The passed set is kept by reference, not copied, so the event shares it with whoever
            // raised the event.
            _syncChangeSet = syncChangeSet;
            // May be null for events other than traces; handlers showing it to the user should
            // allow for that.
            LastUpdatedTable = lastUpdatedTable;
        }
    }
}
