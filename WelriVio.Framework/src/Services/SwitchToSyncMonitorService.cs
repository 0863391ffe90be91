/*
 * Opens the sync monitor each time the initialize status falls below MinDataAvailable after having
 * been at or above it.
 */
namespace WelriVio.Framework.Services
{
    using WelriVio.Data.Sync;
    using WelriVio.Services.Transactions;
    using WelriVio.UI.Navigation;
    using WelriVio.Utility;

    using Prism.Events;

    internal sealed class SwitchToSyncMonitorService : InitializeStatusWatcher
    {
        private readonly ISystemNavigator _systemNavigator;
        private bool _savedInitializingState;

        public SwitchToSyncMonitorService(ILogger logger, ITransactionSyncService transactionSyncService, ISystemNavigator systemNavigator)
            : base(logger, transactionSyncService, ThreadOption.UIThread)
        {
            _systemNavigator = systemNavigator;
            // Seeding from the current state means a service that is already initializing at
            // construction does not cause navigation.
            _savedInitializingState = transactionSyncService.IsInitializing;
        }

        protected override bool OnMatchEventFilter(InitializeStatus status)
        {
            bool previousInitialzingState = _savedInitializingState;
            // Example: saved false, and a status below MinDataAvailable arrives, so the filter
            // returns true; a second such status then finds saved true and returns false. The
            // filter updates state on each status it sees.
            bool newInitializingState = status < InitializeStatus.MinDataAvailable;
            _savedInitializingState = newInitializingState;
            return (previousInitialzingState != newInitializingState) && newInitializingState;
        }

        protected override async void OnEvent(InitializeStatus status)
        {
            await _systemNavigator.NavigateToSyncMonitorAsync();
        }
    }
}
