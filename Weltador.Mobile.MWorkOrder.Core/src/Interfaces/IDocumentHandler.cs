/*
 * Declares document operations over MobileDocumentRevisionRow and NativeDocumentData. These cover
 * picking a document from the gallery or camera, turning it into a stream, saving and uploading it
 * or a new revision, requesting a download, and opening a local copy.
 */
using System.IO;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    public interface IDocumentHandler
    {
        Task<Stream> GetStreamForDocumentUploadAsync(MobileDocumentRevisionRow docRevRow);

        Task<ILocalFileInfo> GetLocalFileForDocumentAsync(MobileDocumentRevisionRow docRevRow);

        Task SaveAndUploadAsync(MobileDocumentRevisionRow docRevRow, NativeDocumentData nativeDocument);

        Task<MobileDocumentRevisionRow> SaveAndUploadRevisionAsync(MobileDocumentRevisionRow docRevRow, string newDocRev, NativeDocumentData nativeDocument);

        Task RequestDownloadAsync(MobileDocumentRevisionRow docRevRow);

        Task<bool> OpenDocumentAsync(ILocalFileInfo file);

        Task<Stream> ExtractDocumentDataAsync(NativeDocumentData nativeDocument);

        Task<NativeDocumentData> SelectDocumentFromGalleryAsync(params string[] possibleExtensions);

        Task<NativeDocumentData> SelectDocumentFromCameraAsync();

        /// <summary>
        /// Lets callers check camera support before calling SelectDocumentFromCameraAsync.
        /// </summary>
        bool CanSelectDocumentFromCamera();

        /// <summary>
        /// Takes raw bytes with a width limit and a byte-size limit, and returns a stream.
        /// </summary>
        Task<Stream> CompressImageIfRequiredAsync(byte[] data, int maxWidth, int maxBytes);
    }
}
