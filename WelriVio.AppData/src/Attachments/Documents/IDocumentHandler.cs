/*
 * Asynchronous access to the documents of a record, addressed by entity name and record key
 * reference. Each revision info carries the EdmFile that the local file lookup takes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using WelriVio.AppData.Model;
using WelriVio.Utility;

namespace WelriVio.AppData.Attachments.Documents
{
    /// <summary>
    /// The documents connected to records and their files on the device.
    /// </summary>
    public interface IDocumentHandler
    {
        Task<bool> IsEnabledFor(string entityName);
        Task<bool> CanCreateNew(string entityName, string keyRef);
        Task<int> GetDocumentCountAsync(string entityName, string keyRef);
        Task<IReadOnlyList<DocRevisionInfo>> GetDocumentInfosAsync(string entityName, string keyRef);
        Task<ILocalFileInfo> GetLocalFileForDocumentAsync(EdmFile edmFile);
        Task CleanupOldDocuments();
    }
}
