/*
 * Combines the service lifecycle and syncing contracts into one transaction sync service. It
 * raises sync events and keeps the last one. It tracks initialization status with a change event
 * and flags for initializing and waiting for the server. It accepts initialization and metadata
 * update requests. The enums name the event kinds, the trace steps within a sync, and the sequence
 * or grouped upload modes.
 */
using WelriVio.Data.Sync;
using WelriVio.Services.Sync;
using System;

namespace WelriVio.Services.Transactions
{
    public interface ITransactionSyncService : IService, ISyncingService
    {
        event EventHandler<TransactionSyncEventArgs> SyncEvent;

        InitializeStatus InitializeStatus { get; }
        event EventHandler InitializeStatusChanged;
        bool IsInitializing { get; }
        bool IsWaitingForServer { get; }

        TransactionSyncEventArgs LastSyncEvent { get; }

        void RequestInitialization(bool afterMessagesSent);
        void RequestMetadataUpdate();
    }

    public enum SyncEventType
    {
        InitializationStarted,
        InitializationEnded,
        InitializationFailed,
        SyncStarted,
        SyncTrace,
        SyncEnded
    }

    public enum SyncTraceType
    {
        RequestingInitialization,
        UpdatingMetadata,
        NoMessagesToUpload,
        UploadedMessages,
        UploadingMessages,
        UploadingMessagesFailed,
        DownloadingMessages,
        DownloadedMessages,
        ProcessingMessage
    }

    public enum SyncUploadType
    {
        Sequence,
        Grouped
    }
}
