using Prism.Events;
using System;
namespace WelriVio.Services.Sync
{
    /// <summary>
    /// Prism event that is raised whenever the status of a sync service changes.
    /// </summary>
    public sealed class SyncServiceStatusChangedEvent : PubSubEvent<SyncServiceStatusChangedEventArgs>
    {
    }

    /// <summary>
    /// Event arguments for SyncServiceStatusChangedEvents.
    /// </summary>
    public sealed class SyncServiceStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The same instance the service stored as its LastStatus.
        /// </summary>
        public SyncServiceStatus Status { get; }

        public SyncServiceStatusChangedEventArgs(SyncServiceStatus status)
        {
            Status = status;
        }
    }
}
