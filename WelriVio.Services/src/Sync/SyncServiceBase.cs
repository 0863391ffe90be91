using WelriVio.Utility;
using Prism.Events;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace WelriVio.Services.Sync
{
    /// <summary>
    /// Service that keeps the client's data up to date.
    /// </summary>
    public abstract class SyncServiceBase : Service, ISyncingService
    {
        /// <summary>
        /// Event publisher for status change events.
        /// </summary>
        private readonly SyncServiceStatusChangedEvent _statusEvent;

        /// <summary>
        /// Creates a new <see cref="SyncServiceBase"/> instance.
        /// </summary>
        protected SyncServiceBase(string serviceId, ILogger logger, IEventAggregator eventAggregator)
            : base(logger)
        {
            ServiceId = serviceId;
            EventAggregator = eventAggregator;
            // The triggerer runs SyncAsync, which forwards to the overridable OnSyncAsync.
            SyncTriggerer = new SyncTriggerer(logger, SyncAsync);   // We want to be able to trigger a sync to start
            // With no event aggregator, status changes are still kept in LastStatus but never
            // published.
            _statusEvent = EventAggregator?.GetEvent<SyncServiceStatusChangedEvent>();
        }

        /// <inheritdoc />
        public string ServiceId { get; }

        /// <inheritdoc />
        public IEventAggregator EventAggregator { get; }

        /// <inheritdoc />
        public SyncTriggerer SyncTriggerer { get; }

        /// <inheritdoc />
        public SyncServiceStatus LastStatus { get; private set; }

        private Task SyncAsync()
        {
            return OnSyncAsync();
        }

        /// <summary>
        /// Perform a sync, responding to any incoming sync event messages. This method is EXPECTED to throw
        /// exceptions that the caller will make use of.
        /// </summary>
        /// <returns>A task that completes when we have sent the sync request, received the response, and applied the data changes to our db.</returns>
        protected virtual Task OnSyncAsync()
        {
            // Default behaviour - do nothing.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Publishes a SyncServiceStatus that indicates a sync is currently in progress.
        /// </summary>
        protected void BeginSyncingStatus()
        {
            // Keeps the previous failing flag and message, so a failure stays visible while a new
            // attempt runs. The detail is cleared.
            UpdateStatus(new SyncServiceStatus(
                ServiceId, isSyncing: true, detail: null,
                isFailing: LastStatus?.IsFailing ?? false,
                lastFailMessage: LastStatus?.LastFailMessage));
        }

        /// <summary>
        /// Publishes only when the detail actually changes, keeping the syncing and failing fields
        /// as they were.
        /// </summary>
        protected void SetStatusDetail(string detail)
        {
            if (LastStatus != null && LastStatus.Detail == detail)
                return;

            UpdateStatus(new SyncServiceStatus(
                ServiceId, isSyncing: LastStatus?.IsSyncing ?? false, detail: detail,
                isFailing: LastStatus?.IsFailing ?? false,
                lastFailMessage: LastStatus?.LastFailMessage));
        }

        /// <summary>
        /// Does nothing when no failure is recorded. With no previous status it still publishes a
        /// first, non-failing one.
        /// </summary>
        protected void ClearFailingStatus()
        {
            if (LastStatus != null && LastStatus.LastFailMessage == null && !LastStatus.IsFailing)
                return;

            UpdateStatus(new SyncServiceStatus(
                ServiceId,
                isSyncing: LastStatus?.IsSyncing ?? false,
                detail: LastStatus?.Detail,
                isFailing: false,
                lastFailMessage: null));
        }

        /// <summary>
        /// Publishes a SyncServiceStatus that indicates the sync has completed successfully.
        /// </summary>
        protected void EndSyncingStatusSuccess(string detailMessage = null)
        {
            // A success clears any earlier failure message.
            UpdateStatus(new SyncServiceStatus(
                ServiceId, 
                isSyncing: false, 
                detail: detailMessage, 
                isFailing: false,
                lastFailMessage: null));
        }

        /// <summary>
        /// Publishes a SyncServiceStatus that indicates the sync has completed in failure.
        /// </summary>
        protected void EndSyncingStatusFail(string failMessage)
        {
            // A failure clears the detail and records the message for ToString and subscribers.
            UpdateStatus(new SyncServiceStatus(
                ServiceId, 
                isSyncing: false, 
                detail: null, 
                isFailing: true,
                lastFailMessage: failMessage));
        }

        /// <summary>
        /// Updates the last status and publishes a SyncServiceStatusChangedEvent reflecting this.
        /// </summary>
        protected void UpdateStatus(SyncServiceStatus status)
        {
            // Set before publishing, so subscribers that read LastStatus see the new value.
            LastStatus = status;
            if (_statusEvent != null)
            {
                var eventArgs = new SyncServiceStatusChangedEventArgs(status);
                _statusEvent.Publish(eventArgs);
            }
        }

        /// <inheritdoc />
        public void RequestSync()
        {
            // Subclasses change how a request is served by overriding OnRequestSync.
            OnRequestSync();
        }

        /// <summary>
        /// Called whenever RequestSync is called,
        /// </summary>
        protected virtual void OnRequestSync()
        {
            // Default behaviour - do a normal sync
            SyncTriggerer.TriggerNow();
        }

        /// <summary>
        /// Handles, logs and flattens exception - returns a message. Need to call this in a catch handler or throw statement.
        /// </summary>
        protected string HandleException(Exception ex)
        {
            // Already know it failed -> need details.
            LogException(ex);
            // Nested aggregates are flattened and only the first inner message is returned.
            // Example: an aggregate wrapping an aggregate wrapping "x" returns "x". The full
            // exception was already logged above.
            var aex = ex as AggregateException;
            if (aex != null)
            {
                aex = aex.Flatten();
                ex = aex.InnerExceptions.First();
            }

            return ex.Message;
        }
        

        /// <summary>
        /// Disposing the triggerer stops further syncs from being started for this service.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                SyncTriggerer.Dispose();
            }
        }
    }
}
