/*
 * Contract for a service, identified by an ID, that reports its last sync status and accepts sync
 * requests.
 */
namespace WelriVio.Services.Sync
{
    public interface ISyncingService
    {
        string ServiceId { get; }

        SyncServiceStatus LastStatus { get; }

        void RequestSync();
    }
}
