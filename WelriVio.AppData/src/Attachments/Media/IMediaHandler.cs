/*
 * Access to media, keyed by entity name and record key reference. Queries are asynchronous, while
 * adding binary media runs synchronously inside the caller's data context and returns the new
 * library entry.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using WelriVio.AppData.Model;
using WelriVio.Utility;

namespace WelriVio.AppData.Attachments.Media
{
    /// <summary>
    /// The media connected to records and their files on the device.
    /// </summary>
    public interface IMediaHandler
    {
        Task<bool> IsEnabledFor(string entityName);
        Task<int> GetMediaCountAsync(string entityName, string keyRef);
        Task<IReadOnlyList<MediaInfo>> GetMediaAsync(string entityName, string keyRef);
        Task<ILocalFileInfo> GetLocalFileForMediaAsync(MediaLibraryItem mediaItem);
        Task CleanupOldMedia();
        MediaInfo AddBinaryMedia(FwDataContext ctx, string luName, string keyRef, string title, string description, string fileName, Stream data);
    }
}
