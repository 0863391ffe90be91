/*
 * Shows live sync status by having the view model attach to a sync service resolved on each
 * navigation, listen to its events, and turn the service flags, the unsent row count and network
 * connectivity into a colour, status text and retry availability on a sync user control. The page
 * code-behind resolves the view model as its DataContext and forwards navigation calls to it. The
 * sync, initialize and retry commands do nothing until OnNavigatedTo has found a service. Sync
 * events update the pending count on the raising thread and then move status updates onto the main
 * view's dispatcher.
 */
namespace WelriVio.Framework.UI.Pages
{
    public sealed partial class SyncMonitorPage : global::Windows.UI.Xaml.Controls.Page
    {
        public SyncMonitorPage()
        {
            this.InitializeComponent();

            // The navigation overrides cast DataContext back to SyncMonitorPageViewModel, so it
            // must stay that type.
            DataContext = Resolver.Resolve<SyncMonitorPageViewModel>();
        }

        protected override void OnNavigatedTo(global::Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            ((SyncMonitorPageViewModel)DataContext).OnNavigatedTo();
        }

        /// <summary>
        /// The view model is detached before the base handler runs, and passing false means its
        /// service subscription is dropped here.
        /// </summary>
        protected override void OnNavigatedFrom(global::Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            ((SyncMonitorPageViewModel)DataContext).OnNavigatedFrom(false);

            base.OnNavigatedFrom(e);
        }

        private void Initialize_Click(object sender, global::Windows.UI.Xaml.RoutedEventArgs e)
        {
            // Only closes the SyncOptions element and starts no initialization itself.
            SyncOptions.IsOpen = false;
        }
    }
}

namespace WelriVio.Framework.UI.Pages
{
    using System;
    using System.Text;
    using System.Linq;
    using Windows.ApplicationModel.Core;
    using Windows.Networking.Connectivity;
    using Windows.UI;
    using Windows.UI.Core;
    using Windows.UI.Xaml.Media;
    using Unity;
    using WelriVio.Data;
    using WelriVio.Data.Transitions;
    using WelriVio.Framework;
    using WelriVio.Services.Sync;
    using WelriVio.UI;
    using WelriVio.UI.Observables;
    using WelriVio.UI.Properties;
    using WelriVio.Framework.UI.Lists;
    using WelriVio.Utility;

    public class SyncMonitorPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Replaced on each navigation and set to null on leaving; while it is null the commands do
        /// nothing and the status shows offline.
        /// </summary>
        private SyncService _service;
        private readonly IDataContextProvider _db;
        private readonly ISyncUserControlViewModel _syncUserControlViewModel;
        private readonly ISyncDataHandler _syncDataHandler;
        private readonly ILoggerManager _loggerManager;
        public Command ChangeSyncIntervalCommand { get; private set; }
        public Command ChangeLoggingLevelCommand { get; private set; }
        public Command SyncCommand { get; private set; }
        public Command InitializeCommand { get; private set; }
        public TransitionsListData TransitionsListData { get; }
        private bool _isInitializing;
        private bool _isForceInitializeEnabled;
        private bool _isInitializeEnabled;
        /// <summary>
        /// Written by UpdatePendingMessageCount and read by UpdateSyncStatus; it keeps its previous
        /// value if a database read fails.
        /// </summary>
        private int _pendingTransactionsCount;

        public bool IsInitializing
        {
            get => this._isInitializing;
            set
            {
                // Change notification is raised only when the value actually changes, and the
                // other two flags work the same way.
                if (this._isInitializing != value)
                {
                    this._isInitializing = value;
                    this.OnPropertyChanged(() => this.IsInitializing);
                }
            }
        }

        public bool IsForceInitializeEnabled
        {
            get => this._isForceInitializeEnabled;
            set
            {
                if (this._isForceInitializeEnabled != value)
                {
                    this._isForceInitializeEnabled = value;
                    this.OnPropertyChanged(() => this.IsForceInitializeEnabled);
                }
            }
        }

        public bool IsInitializeEnabled
        {
            get => this._isInitializeEnabled;
            set
            {
                if (this._isInitializeEnabled != value)
                {
                    this._isInitializeEnabled = value;
                    this.OnPropertyChanged(() => this.IsInitializeEnabled);
                }
            }
        }

        /// <summary>
        /// The optional logger and sync data handler may be null; the retry path checks for a null
        /// handler before using it.
        /// </summary>
        public SyncMonitorPageViewModel(IDataContextProvider db, [OptionalDependency] ILoggerManager loggerManager, [OptionalDependency] ISyncDataHandler syncDataHandler, TransitionsListData transitionsListData)
        {
            // The control view model is created here rather than resolved, and its retry button
            // command is wired to this view model below.
            this._syncUserControlViewModel = new SyncUserControlViewModel();
            this._db = db;
            this._loggerManager = loggerManager;
            this._syncDataHandler = syncDataHandler;
            this.TransitionsListData = transitionsListData;
            this.AddChild(this.TransitionsListData);

            this.SyncCommand = Command.FromMethod(this.OnSyncCommand);
            this.InitializeCommand = Command.FromMethod(this.OnInitializeCommand);
            this._syncUserControlViewModel.RetryButtonCommand = Command.FromMethod(this.OnRetryFailingTransactionsCommand);
        }

        public ISyncUserControlViewModel SyncUserControlViewModel
        {
            get => this._syncUserControlViewModel;
        }

        private void OnSyncCommand()
        {
            if (this._service != null)
            {
                this._service.RequestSync();
            }
        }

        private void OnInitializeCommand()
        {
            if (this._service != null)
            {
                // Passes false while the service reports it is initializing and true otherwise.
                if (this._service.IsInitializing)
                {
                    this._service.RequestInitialization(false);
                }
                else
                {
                    this._service.RequestInitialization(true);
                }
            }
        }

        /// <summary>
        /// Without a sync data handler nothing happens. Without a service, failed messages are
        /// prepared for resend but no sync is requested.
        /// </summary>
        private void OnRetryFailingTransactionsCommand()
        {
            if (this._syncDataHandler != null)
            {
                this._syncDataHandler.PrepareFailedMessagesOutForResend();
                if (this._service != null)
                {
                    this._service.RequestSync();
                }
            }
        }

        public void OnNavigatedTo()
        {
            // Unsubscribing first keeps repeated navigations from attaching the handler twice to
            // the same service.
            if (this._service != null)
            {
                this._service.SyncEvent -= this.Service_SyncEvent;
                this._service = null;
            }

            Resolver.TryResolve(out this._service);
            if (this._service != null)
            {
                // The count is read before subscribing and requesting a sync, so the first status
                // shown already includes it.
                this.UpdatePendingMessageCount();
                this._service.SyncEvent += this.Service_SyncEvent;
                this._service.RequestSync();
            }

            // Runs even when no service resolved, which produces the offline display.
            this.UpdateSyncStatus(null);
        }

        public void OnNavigatedFrom(bool suspending)
        {
            // When suspending, the subscription and service are kept.
            if (!suspending)
            {
                if (this._service != null)
                {
                    this._service.SyncEvent -= this.Service_SyncEvent;
                    this._service = null;
                }
            }
        }

        private async void Service_SyncEvent(object sender, SyncEventArgs e)
        {
            // The database count is refreshed before the dispatcher call, on the thread that
            // raised the event, and only on completion or an exception trace.
            if (e.EventType == SyncEventType.Completed || (e.EventType == SyncEventType.State && e.TraceType == SyncTraceType.Exception))
            {
                this.UpdatePendingMessageCount();
            }

            await CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                // Checked again inside the dispatched call because leaving the page may have
                // cleared the service before it runs.
                if (this._service != null)
                {
                    this.UpdateSyncStatus(e);
                }
            });
        }

        private void UpdateSyncStatus(SyncEventArgs args)
        {
            this.IsInitializing = this._service == null ? false : this._service.IsInitializing;

            var isInternetAvailable = IsInternetAvailable();
            // Both initialize flags always equal current internet availability.
            this.IsForceInitializeEnabled = this.IsInitializeEnabled = isInternetAvailable;

            // With no service or no internet, the display shows offline in grey, and retry is
            // disabled whatever the failing messages are.
            if (this._service == null || !isInternetAvailable)
            {
                this._syncUserControlViewModel.Fill = new SolidColorBrush(Color.FromArgb(255, 153, 153, 153));
                this._syncUserControlViewModel.SyncStatus = Resources.Offline;
                this._syncUserControlViewModel.State = "Normal";
                this._syncUserControlViewModel.SyncStatusDetail = string.Empty;
                this._syncUserControlViewModel.RetryButtonIsEnabled = false;
            }
            else
            {
                var sb = new StringBuilder();
                if (this._service.IsFailing)
                {
                    sb.AppendLine(Resources.SyncFailing);
                }
                // A count of 1 uses the singular PendingTransaction text, counts of 2 or more use
                // the plural text, and 0 adds no line.
                if (this._pendingTransactionsCount == 1)
                {
                    sb.AppendLine(string.Format(Resources.PendingTransaction, this._pendingTransactionsCount));
                }
                else if (this._pendingTransactionsCount > 0)
                {
                    sb.AppendLine(string.Format(Resources.PendingTransactions, this._pendingTransactionsCount));
                }

                this._syncUserControlViewModel.SyncStatusDetail = sb.ToString();

                // Red while the service is failing, green otherwise.
                if (this._service.IsFailing)
                {
                    this._syncUserControlViewModel.Fill = new SolidColorBrush(Color.FromArgb(255, 229, 53, 39));
                }
                else
                {
                    this._syncUserControlViewModel.Fill = new SolidColorBrush(Color.FromArgb(255, 186, 210, 122));
                }

                // Initializing takes priority over syncing in the status text. Either one puts the
                // control in the "Syncing" state.
                if (this._service.IsInitializing)
                {
                    this._syncUserControlViewModel.SyncStatus = Resources.Initializing;
                }
                else if (this._service.IsSyncing)
                {
                    this._syncUserControlViewModel.SyncStatus = Resources.Syncing;
                }
                else
                {
                    this._syncUserControlViewModel.SyncStatus = Resources.Idle;
                }

                if (this._service.IsInitializing || this._service.IsSyncing)
                {
                    this._syncUserControlViewModel.State = "Syncing";
                }
                else
                {
                    this._syncUserControlViewModel.State = "Normal";
                }

                // Not awaited, so the retry button may update after this method returns.
                this.UpdateHasFailingTransactions();
            }

            // While initializing with event data, the detail text is replaced by the formatted
            // table trace. Because this step sits outside the online branch, it also runs when
            // offline if the service is still initializing.
            if (this.IsInitializing && args != null)
            {
                this._syncUserControlViewModel.SyncStatusDetail = args.TraceType.Format(args.LastUpdatedTable, this._db.GetMetaModel());
            }
        }

        private void UpdatePendingMessageCount()
        {
            try
            {
                // Any exception is swallowed, leaving _pendingTransactionsCount at its last value.
                var dataContext = this._db.CreateDataContext();
                // Only rows still in SyncState.Unsent count as pending. For example, 3 such rows
                // give the PendingTransactions text with 3, and 1 row gives the singular text.
                this._pendingTransactionsCount = dataContext.TransitionRows.Where(x => x.SyncState == SyncState.Unsent).Count();
            }
            catch (Exception)
            {
            }
        }

        private async void UpdateHasFailingTransactions()
        {
            // The field is read once up front and that reference is used after the await.
            var syncUserControlViewModel = this._syncUserControlViewModel;
            if (this._syncDataHandler != null)
            {
                var haveFailingMessagesOut = await this._syncDataHandler.HasFailingMessagesOutAsync();
                syncUserControlViewModel.RetryButtonIsEnabled = haveFailingMessagesOut;
            }
        }

        protected bool IsInternetAvailable()
        {
            ConnectionProfile connections = NetworkInformation.GetInternetConnectionProfile();
            // A null profile means there is no internet connection at all, and a profile whose
            // connectivity level is None also counts as unavailable.
            return connections != null && connections.GetNetworkConnectivityLevel() != NetworkConnectivityLevel.None;
        }
    }
}
