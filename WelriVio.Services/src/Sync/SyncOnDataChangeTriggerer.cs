using WelriVio.AppData;
using WelriVio.Data.Transitions;
using WelriVio.Database;
using WelriVio.Utility;
using Prism.Events;

namespace WelriVio.Services.Sync
{
    /// <summary>
    /// Sync service that watches for DataChangedEvents, and triggers a sync when certain contents of the data have changed.
    /// Used to trigger a sync when we get some data back stored in a transition.
    /// </summary>
    public sealed class SyncOnDataChangeTriggerer : EventWatcherService<DataChangedEvent, DataChangedEventArgs>
    {
        /// <summary>
        /// Handled on the publisher's thread, so the sync request is made inside the publish call
        /// itself.
        /// </summary>
        private readonly ISyncController _syncController;

        /// <summary>
        /// Creates a new SyncOnDataChangeTriggerer instance.
        /// </summary>
        public SyncOnDataChangeTriggerer(ILogger logger, IEventAggregator eventAggregator, ISyncController syncController)
            : base(logger, eventAggregator, ThreadOption.PublisherThread)
        {
            _syncController = syncController;
        }

        /// <inheritdoc />
        protected override void OnEvent(DataChangedEventArgs args)
        {
            // Don't react to sync changes - we created them.
            if (args.Cause == "Sync")
                return;

            // Sync when metadata changes
            if (args.ChangeSet.HasChanges(MetaTableClass.MetadataRefresh)
                || args.ChangeSet.HasChanges<Transition>())
            {
                // Changes caused by "Sync" returned earlier, so a sync's own writes never request
                // another sync. Only metadata refresh or Transition changes from other causes get
                // here.
                _syncController.RequestSync();
            }
        }
    }
}
