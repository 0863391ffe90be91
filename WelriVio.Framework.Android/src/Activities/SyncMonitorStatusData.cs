/*
 * Turns the state of whichever sync service is present into the texts, colour and enabled commands
 * of the sync monitor's status tab. The constructor picks the service, builds the commands and
 * fills the properties once. Setting IsActive subscribes to the service's events and asks for a
 * sync. Each event re-reads the pending count when a sync or initialization ends, moves to the
 * context captured at activation, recomputes everything in Update and raises StatusChanged.
 * Turning IsActive off unsubscribes, and posted callbacks that arrive afterwards are dropped.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.Data.Sync;
using WelriVio.Data.Transitions;
using WelriVio.Localization;
using WelriVio.Services.Sync;
using SyncEventType = WelriVio.Services.Transactions.SyncEventType;
using RowSyncEventType = WelriVio.Services.Sync.SyncEventType;
using WelriVio.Services.Transactions;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.Utility;
using Unity;
using UiResources = WelriVio.UI.Properties.Resources;

namespace WelriVio.Framework.UI.Activities
{
    /// <summary>
    /// What the sync monitor's status tab shows: the sync service's state (the transaction sync
    /// service's, or else the session's row SyncService's) (idle,
    /// syncing, initializing, failing, offline) with its colour, the pending transactions, the
    /// last failure, and the commands to initialize, refresh the metadata (cache) and log in again.
    /// It follows the service only while IsActive; StatusChanged is raised on the thread that
    /// activated it (the UI thread).
    /// </summary>
    public class SyncMonitorStatusData
    {
        private readonly IDataContextProvider _db;
        private readonly ITransactionSyncService _syncService;
        /// <summary>
        /// Resolved only when no transaction sync service was injected, so at most one of the two
        /// services is ever set.
        /// </summary>
        private readonly SyncService _rowSync;
        private readonly ITouchApp _touchApp;
        private readonly ISystemNavigator _systemNavigator;
        /// <summary>
        /// Captured on each activation; while it is null, Changed runs on whatever thread raised
        /// the event.
        /// </summary>
        private SynchronizationContext _context;
        private bool _isActive;
        private int _pendingCount;

        public SyncMonitorStatusData(IDataContextProvider db, [OptionalDependency] ITransactionSyncService syncService,
            [OptionalDependency] ITouchApp touchApp, [OptionalDependency] ISystemNavigator systemNavigator)
        {
            _db = db;
            _syncService = syncService;
            _touchApp = touchApp;
            _systemNavigator = systemNavigator;
            if (_syncService == null)
                Resolver.TryResolve(out _rowSync);
            // Passes true only to a service that is not already initializing; whichever of the two
            // services exists gets the request.
            TriggerInitialize = Command.FromMethod(() =>
            {
                _syncService?.RequestInitialization(!_syncService.IsInitializing);
                _rowSync?.RequestInitialization(!_rowSync.IsInitializing);
            });
            // Only the transaction sync service has a metadata update, so with the row service
            // this does nothing and Update keeps it disabled.
            TriggerRefreshCache = Command.FromMethod(() => _syncService?.RequestMetadataUpdate());
            TriggerRefreshLogin = Command.FromAsyncMethod(RefreshLoginAsync);
            // Must come after the command assignments, because Update sets their IsEnabled.
            Update();
        }

        public event EventHandler StatusChanged;

        public Command TriggerInitialize { get; }

        public Command TriggerRefreshCache { get; }

        /// <summary>
        /// Ends the session and opens the login screen; offered while the sync fails.
        /// </summary>
        public Command TriggerRefreshLogin { get; }

        public bool IsSyncing { get; private set; }

        public bool IsInitializing { get; private set; }

        public UmaColor Color { get; private set; } = UmaColors.Gray;

        public string Status { get; private set; }

        public string StatusDetail { get; private set; }

        public string FailingMessage { get; private set; }

        public string WarningText { get; private set; }

        /// <summary>
        /// While true the service's events update the status, and a sync is asked for at once.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                // Setting the same value again returns here, so handlers are never subscribed
                // twice.
                if (_isActive == value)
                    return;
                _isActive = value;
                if (_rowSync != null)
                {
                    if (value)
                    {
                        _context = SynchronizationContext.Current;
                        _rowSync.SyncEvent += RowSync_SyncEvent;
                        // The count and properties are refreshed before the sync is requested, so
                        // the tab shows the current state without waiting for the first event.
                        UpdatePendingCount();
                        Update();
                        _rowSync.RequestSync();
                    }
                    else
                        _rowSync.SyncEvent -= RowSync_SyncEvent;
                }
                if (_syncService == null)
                    return;
                if (value)
                {
                    _context = SynchronizationContext.Current;
                    _syncService.SyncEvent += SyncService_SyncEvent;
                    _syncService.InitializeStatusChanged += SyncService_InitializeStatusChanged;
                    UpdatePendingCount();
                    Update();
                    _syncService.RequestSync();
                }
                else
                {
                    _syncService.SyncEvent -= SyncService_SyncEvent;
                    _syncService.InitializeStatusChanged -= SyncService_InitializeStatusChanged;
                }
            }
        }

        private void SyncService_SyncEvent(object sender, TransactionSyncEventArgs e)
        {
            // The transaction count is read again only when a sync or initialization ends.
            if (e.EventType == SyncEventType.SyncEnded || e.EventType == SyncEventType.InitializationEnded || e.EventType == SyncEventType.InitializationFailed)
                UpdatePendingCount();
            Changed();
        }

        private void RowSync_SyncEvent(object sender, SyncEventArgs e)
        {
            // SyncProcessEnded also re-reads the count here, which the transaction service's
            // handler has no counterpart for.
            if (e.EventType == RowSyncEventType.SyncEnded || e.EventType == RowSyncEventType.SyncProcessEnded
                || e.EventType == RowSyncEventType.InitializationEnded || e.EventType == RowSyncEventType.InitializationFailed)
                UpdatePendingCount();
            Changed();
        }

        private void SyncService_InitializeStatusChanged(object sender, EventArgs e)
        {
            Changed();
        }

        private void Changed()
        {
            // An event raised on another thread is posted to the captured context, where this
            // method runs again and passes this check.
            if (_context != null && SynchronizationContext.Current != _context)
            {
                _context.Post(_ => Changed(), null);
                return;
            }
            // Checked after the hop, so a post that arrives after deactivation changes nothing.
            if (!_isActive)
                return;
            Update();
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        private void UpdatePendingCount()
        {
            try
            {
                // Only rows still Unsent are counted; rows in any other sync state are not
                // pending.
                _pendingCount = _db.CreateDataContext().TransitionRows.Where(x => x.SyncState == SyncState.Unsent).Count();
            }
            catch (Exception)
            {
                // A database that cannot be read (logging out) leaves the last count.
            }
        }

        private void Update()
        {
            var online = PlatformServices.IsNetworkAvailable();
            // The transaction service is used when present, otherwise the row service, or null
            // when neither exists.
            var service = (ISyncingService)_syncService ?? _rowSync;
            var status = service?.LastStatus;
            IsInitializing = _syncService?.IsInitializing ?? _rowSync?.IsInitializing ?? false;
            // Initializing counts as syncing even when the last status says otherwise; with no
            // service both stay false.
            IsSyncing = service != null && (IsInitializing || (status?.IsSyncing ?? false));
            var failing = status?.IsFailing ?? false;

            // No service or no network shows Offline in grey whatever the last status was, and
            // clears any failure message.
            if (service == null || !online)
            {
                Color = UmaColors.Gray;
                Status = UiResources.Offline;
                StatusDetail = string.Empty;
                FailingMessage = null;
            }
            else
            {
                // Example: online, not failing, not initializing, last status not syncing and
                // three unsent rows gives green, Idle and a detail of the PendingTransactions text
                // formatted with 3; one row uses the singular text, none adds no line.
                Color = failing ? UmaColors.WeltadorRed : UmaColors.WeltadorGreen;
                Status = IsInitializing ? UiResources.Initializing : IsSyncing ? UiResources.Syncing : UiResources.Idle;
                // Lines are added with AppendLine; the trailing line break is trimmed when
                // StatusDetail is set, and an empty builder gives an empty detail.
                var detail = new StringBuilder();
                if (failing)
                    detail.AppendLine(UiResources.SyncFailing);
                if (_pendingCount == 1)
                    detail.AppendLine(string.Format(UiResources.PendingTransaction, _pendingCount));
                else if (_pendingCount > 1)
                    detail.AppendLine(string.Format(UiResources.PendingTransactions, _pendingCount));
                // While initializing, the service's own progress text is shown instead.
                StatusDetail = IsInitializing && !string.IsNullOrEmpty(status?.Detail) ? status.Detail : detail.ToString().TrimEnd();
                FailingMessage = failing ? status?.LastFailMessage : null;
            }

            // The warning shows only while the transaction service reports that its metadata must
            // be refreshed.
            WarningText = _syncService?.InitializeStatus == InitializeStatus.MetadataRefreshRequired ? Strings.AppConfigurationChangedMessage : null;
            // Initialize needs a service and network; refresh cache also needs the transaction
            // service and no initialization running; refresh login also needs a failing sync and
            // an app to log out of.
            TriggerInitialize.IsEnabled = service != null && online;
            TriggerRefreshCache.IsEnabled = _syncService != null && online && !IsInitializing;
            TriggerRefreshLogin.IsEnabled = service != null && online && failing && _touchApp != null;
        }

        private async Task RefreshLoginAsync()
        {
            // Without the app nothing happens; without a navigator the logout still happens but no
            // login screen opens.
            if (_touchApp == null)
                return;
            await _touchApp.LogoutAsync();
            if (_systemNavigator != null)
                await _systemNavigator.NavigateToLoginAsync();
        }
    }
}
