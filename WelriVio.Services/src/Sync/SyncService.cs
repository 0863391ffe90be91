/*
 * Runs one sync round in each OnSyncAsync call. A round sends local messages, asks the server to
 * initialize the client when the status calls for it, then fetches and applies server messages
 * until a fetch returns none. The initialize status is cached in _initStatus and stored through
 * the data handler. Each change of status also resets the SyncTriggerer interval: five seconds
 * while initializing, SyncInterval otherwise. Progress and outcome go out through SyncEvent; an
 * exception thrown by a subscriber is logged and not passed on.
 */
using WelriVio.Data;
using WelriVio.Data.Sync;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Cloud.Client.Exceptions;
using MessageType = WelriVio.Data.Sync.MessageType;

namespace WelriVio.Services.Sync
{
    /// <summary>
    /// Keeps the local database in step with the server: asks the server to initialize the client when
    /// needed, sends the local messages, fetches and applies the server's messages while acknowledging
    /// them, and reports each step through SyncEvent.
    /// </summary>
    public class SyncService : SyncServiceBase
    {
        /// <summary>
        /// Timer interval used while IsInitializing is true, in place of SyncInterval.
        /// </summary>
        static readonly TimeSpan InitializingSyncInterval = TimeSpan.FromSeconds(5);

        readonly ISyncDataHandler _dataHandler;
        readonly ISyncCommsProvider _comms;
        /// <summary>
        /// Cached status: SetInitializeStatus stores it and updates this copy, while
        /// UpdateInitializeStatus updates only this copy.
        /// </summary>
        InitializeStatus _initStatus;
        TimeSpan _syncInterval = TimeSpan.FromMinutes(10);
        bool _isSyncEnabled;

        public event EventHandler<SyncEventArgs> SyncEvent;

        public SyncService(ILogger logger, ISyncDataHandler dataHandler, ISyncCommsProvider commsProvider)
            : base("SyncService", logger, null)
        {
            _dataHandler = dataHandler;
            _comms = commsProvider;
            // Read before UpdateTimerInterval, so the first interval matches the stored status.
            _initStatus = dataHandler.GetInitializeStatus();
            UpdateTimerInterval();
        }

        /// <summary>
        /// True for every status ordered below Initialized.
        /// </summary>
        public bool IsInitializing => _initStatus < InitializeStatus.Initialized;

        /// <summary>
        /// Without a LastStatus this is false.
        /// </summary>
        public bool IsFailing => LastStatus?.IsFailing ?? false;

        public bool IsSyncing => SyncTriggerer.IsSyncing;

        public SyncUploadType UploadType { get; set; } = SyncUploadType.RowType;

        public TimeSpan SyncInterval
        {
            get => _syncInterval;
            set
            {
                _syncInterval = value;
                // A new interval takes effect only when not initializing; while initializing the
                // five-second interval stays.
                UpdateTimerInterval();
            }
        }

        /// <summary>
        /// Enabling starts the timer and syncs at once; disabling stops both.
        /// </summary>
        public bool IsSyncEnabled
        {
            get => _isSyncEnabled;
            set
            {
                // Setting the current value again returns early, so StartAsync and RequestSync are
                // not repeated.
                if (_isSyncEnabled == value)
                    return;
                _isSyncEnabled = value;
                SyncTriggerer.IsTimerEnabled = value;
                if (value)
                {
                    StartAsync();
                    RequestSync();
                }
                else
                {
                    StopAsync();
                }
            }
        }

        /// <summary>
        /// With afterMessagesSent the local messages go to the server before the client is initialized,
        /// so no local change is lost.
        /// </summary>
        public void RequestInitialization(bool afterMessagesSent)
        {
            // The status is stored at once; the request to the server goes out during the round
            // that RequestSync asks for.
            SetInitializeStatus(afterMessagesSent ? InitializeStatus.Required_AfterMessagesSent : InitializeStatus.Required);
            RaiseSyncEvent(SyncEventType.InitializationRequested);
            RequestSync();
        }

        protected override async Task OnSyncAsync()
        {
            // A disabled sync or an unavailable connection postpones the round and leaves the
            // status untouched.
            if (!_isSyncEnabled || !await _comms.IsAvailable())
            {
                RaiseSyncEvent(SyncEventType.Postponed);
                return;
            }

            var changeSet = new DataChangeSet();
            // Taken before the status is reloaded, so the end of the round can tell whether this
            // round finished initialization.
            var wasInitializing = IsInitializing;
            BeginSyncingStatus();
            RaiseSyncEvent(SyncEventType.SyncStarted);
            try
            {
                // Reloaded from storage at the start of each round.
                _initStatus = _dataHandler.GetInitializeStatus();
                string uploadFailure = null;
                // Messages are sent once the client is initialized. Before that, they go only
                // under Required_AfterMessagesSent, so those local changes reach the server ahead
                // of initialization.
                if (_initStatus == InitializeStatus.Required_AfterMessagesSent || !IsInitializing)
                    uploadFailure = await UploadMessages();
                // The status becomes Required only when no message is pending, failed ones
                // included.
                if (_initStatus == InitializeStatus.Required_AfterMessagesSent && !await _dataHandler.HasPendingMessagesOutAsync())
                    SetInitializeStatus(InitializeStatus.Required);
                // A status below SentRequest asks the server to initialize, except
                // Required_AfterMessagesSent, which waits for its messages.
                if (_initStatus < InitializeStatus.SentRequest && _initStatus != InitializeStatus.Required_AfterMessagesSent)
                    await RequestServerInitialization();

                // Messages are fetched even when uploads were refused; a refusal only makes the
                // round end as Failed.
                await DownloadMessages(changeSet);

                if (uploadFailure == null)
                {
                    EndSyncingStatusSuccess();
                    RaiseSyncEvent(SyncEventType.Succeeded, changeSet);
                }
                else
                {
                    EndSyncingStatusFail(uploadFailure);
                    RaiseSyncEvent(SyncEventType.Failed, changeSet);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the round as Failed, including a lost connection during
                // upload; messages not yet marked sent stay queued.
                var message = HandleException(ex);
                EndSyncingStatusFail(message);
                RaiseSyncEvent(SyncEventType.SyncTrace, null, SyncTraceType.Exception);
                RaiseSyncEvent(SyncEventType.Failed, changeSet);
            }

            // Raised only in the round where the status moves from initializing to initialized.
            if (wasInitializing && !IsInitializing)
                RaiseSyncEvent(SyncEventType.SyncProcessEnded, changeSet);
            RaiseSyncEvent(SyncEventType.SyncEnded, changeSet);
        }

        async Task RequestServerInitialization()
        {
            RaiseSyncEvent(SyncEventType.InitializationStarted);
            try
            {
                // When the request throws, the status is not changed, so a later round with the
                // same status asks again.
                await _comms.RequestInitialization();
            }
            catch (Exception)
            {
                RaiseSyncEvent(SyncEventType.InitializationFailed);
                throw;
            }
            SetInitializeStatus(InitializeStatus.SentRequest);
        }

        /// <summary>
        /// Returns the server's answer to the last refused message, or null when all were taken; a
        /// broken connection throws instead and leaves the messages to be sent again.
        /// </summary>
        async Task<string> UploadMessages()
        {
            // TransactionIndependent sends each message alone; otherwise each group holds one
            // transition's unsent rows.
            var groups = UploadType == SyncUploadType.TransactionIndependent
                ? _dataHandler.GetMessagesOut().Select(x => new[] { x })
                : _dataHandler.GetMessagesOutGrouped();
            // Each group is materialized once, because SetMessagesSent and the failure path both
            // enumerate it again.
            var groupList = groups.Select(x => x.ToArray()).Where(x => x.Length > 0).ToArray();
            if (groupList.Length == 0)
            {
                RaiseSyncEvent(SyncEventType.SyncTrace, null, SyncTraceType.NoMessagesToUpload);
                return null;
            }

            RaiseSyncEvent(SyncEventType.SyncTrace, null, SyncTraceType.Uploading);
            string failure = null;
            foreach (var group in groupList)
            {
                try
                {
                    await _comms.SendMessages(group);
                    _dataHandler.SetMessagesSent(group);
                }
                catch (CloudException ex)
                {
                    // A CloudException while the connection is still up is a refusal: the group's
                    // rows are marked Failed and the next group is tried. With the connection
                    // down, the exception ends the round.
                    if (!await _comms.IsAvailable())
                        throw;
                    _dataHandler.HandleFailedMessages(group.Select(x => x.ClientMessageId).ToArray(), ex);
                    // When several groups are refused, only the last refusal's message is
                    // returned.
                    failure = ex.Message;
                }
            }

            RaiseSyncEvent(SyncEventType.SyncTrace, null, failure == null ? SyncTraceType.Uploaded : SyncTraceType.UploadingFailed);
            return failure;
        }

        async Task DownloadMessages(DataChangeSet changeSet)
        {
            RaiseSyncEvent(SyncEventType.SyncTrace, null, SyncTraceType.Downloading);
            List<MessageIn> messages;
            do
            {
                var receipts = _dataHandler.GetMessageInReceipts().ToArray();
                // A null answer counts as no messages, which ends the loop.
                messages = (await _comms.GetMessages(receipts, IsInitializing))?.ToList() ?? new List<MessageIn>();
                // The server holds the receipts once it has answered.
                _dataHandler.ClearMessageInReceipts(receipts);

                foreach (var message in messages)
                {
                    _dataHandler.ProcessMessageIn(message, changeSet, out var tableName);
                    RaiseSyncEvent(SyncEventType.SyncTrace, null, SyncTraceType.ProcessingMessages, tableName);
                    OnMessageProcessed(message, changeSet);
                }
            }
            while (messages.Count > 0);
            RaiseSyncEvent(SyncEventType.SyncTrace, null, SyncTraceType.Downloaded);
        }

        void OnMessageProcessed(MessageIn message, DataChangeSet changeSet)
        {
            // Read again after each message, because ProcessMessageIn may have stored a new
            // status.
            var status = _dataHandler.GetInitializeStatus();
            UpdateInitializeStatus(status);

            switch (message.MessageType)
            {
                case MessageType.INITENDED:
                    // The rows of an initialization are all new: only the tables are reported.
                    changeSet.ClearRows();
                    RaiseSyncEvent(SyncEventType.InitializationEnded);
                    // Initialized is raised only when the stored status has reached Initialized.
                    if (status >= InitializeStatus.Initialized)
                        RaiseSyncEvent(SyncEventType.Initialized, changeSet);
                    break;
                case MessageType.INITFAILED:
                    RaiseSyncEvent(SyncEventType.InitializationFailed);
                    break;
                case MessageType.INITREQUIRED:
                    // Example: with the client Initialized, the handler stores
                    // Initialized_WithInitRequired, so ReinitializeRecommended is raised. With the
                    // client still Required, InitializationRequired is raised.
                    RaiseSyncEvent(status == InitializeStatus.Initialized_WithInitRequired
                        ? SyncEventType.ReinitializeRecommended
                        : SyncEventType.InitializationRequired);
                    break;
            }
        }

        void SetInitializeStatus(InitializeStatus status)
        {
            _dataHandler.UpdateInitializeStatus(status);
            UpdateInitializeStatus(status);
        }

        void UpdateInitializeStatus(InitializeStatus status)
        {
            _initStatus = status;
            UpdateTimerInterval();
        }

        void UpdateTimerInterval()
        {
            // With no interval set, the timer uses the ten-minute default.
            SyncTriggerer.TimerInterval = IsInitializing ? InitializingSyncInterval : _syncInterval;
        }

        void RaiseSyncEvent(SyncEventType eventType, DataChangeSet changeSet = null, SyncTraceType? traceType = null, string lastUpdatedTable = null)
        {
            try
            {
                SyncEvent?.Invoke(this, new SyncEventArgs(eventType, traceType, changeSet, lastUpdatedTable));
            }
            catch (Exception ex)
            {
                // A subscriber's exception is logged as recoverable, so it can't break off the
                // sync round.
                Logger?.HandleException(ExceptionType.Recoverable, ex);
            }
        }
    }
}
