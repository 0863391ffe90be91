using System.Text;
namespace WelriVio.Services.Sync
{
    /// <summary>
    /// A value object that captures the overall state of the sync service.
    /// </summary>
    public class SyncServiceStatus
    {
        /// <summary>
        /// Identifier of the sync service this status belongs to.
        /// </summary>
        public string ServiceId { get; }

        /// <summary>
        /// Whether a sync cycle is currently in progress.
        /// </summary>
        public bool IsSyncing { get; }

        /// <summary>
        /// Optional status message with arbitrary content.
        /// </summary>
        public string Detail { get; }

        /// <summary>
        /// Indicates whether the sync service has failed one or more syncs recently.
        /// </summary>
        public bool IsFailing { get; }

        /// <summary>
        /// Last failing message if the sync service is currently failing.
        /// </summary>
        public string LastFailMessage { get; }


        /// <summary>
        /// Creates a new <see cref="SyncServiceStatus"/> instance.
        /// </summary>
        public SyncServiceStatus(string serviceId, bool isSyncing, string detail, bool isFailing, string lastFailMessage)
        {
            // Immutable. The sync service publishes a new instance for every change instead of
            // altering this one.
            ServiceId = serviceId;
            IsSyncing = isSyncing;
            Detail = detail;
            IsFailing = isFailing;
            LastFailMessage = lastFailMessage;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // Example: id "A", syncing, detail "x", failing with "boom" gives "[A] Syncing x
            // Failing: boom". Empty or false parts are skipped, so an idle status with no id or
            // detail gives an empty string.
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(ServiceId))
            {
                sb.Append('[');
                sb.Append(ServiceId);
                sb.Append("] ");
            }
            if (IsSyncing)
                sb.Append("Syncing");
            if (!string.IsNullOrEmpty(Detail))
            {
                sb.Append(" ");
                sb.Append(Detail);
            }
            if (IsFailing)
            {
                sb.Append(" ");
                sb.Append("Failing: ");
                sb.Append(LastFailMessage);
            }
            return sb.ToString();
        }
    }
}
