/*
 * Sync trigger with a default overload and one that chooses attachments and failed-item retries.
 */
namespace WelriVio.Services.Sync
{
    public interface ISyncController
    {
        void RequestSync();
        void RequestSync(bool includeAttachments, bool retryFailed);
    }
}
