using System.Threading;
using System.Threading.Tasks;

namespace WelriVio.AppData.Attachments.Documents
{
    /// <summary>
    /// Fetches the attachments of a record from the server when they are not kept offline.
    /// </summary>
    public interface IOnlineAttachmentHandler
    {
        Task DownloadAttachmentsIfNeeded(string entityName, string keyRef, bool skipIfAlreadyDownloaded, CancellationToken cancellationToken);
    }
}
