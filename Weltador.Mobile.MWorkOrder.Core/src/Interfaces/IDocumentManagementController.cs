/*
 * Declares stream-based requests for a document file, keyed by resource name and document id:
 * fetch, cancel, and upload with a bool result.
 */
using System.IO;
using System.Threading.Tasks;
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    public interface IDocumentManagementController
    {
        Task<Stream> DocumentFileStreamRequest(string resourceName, string docId);
        Task CancelDocumentFileRequest(string resourceName, string docId);
        Task<bool> UploadDocumentFileRequest(string resourceName, string docId, Stream docStream);
    }
}
