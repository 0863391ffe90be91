/*
 * Declares work-order picture handling keyed by a MobileWorkOrderPictureRow: preparing native
 * picture data for upload, getting an upload stream, and getting a local file.
 */
using System.IO;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    public interface IPictureHandler
    {
        Task<Stream> GetStreamForPictureUploadAsync(MobileWorkOrderPictureRow pictureRow);
        Task PrepareForUploadAsync(MobileWorkOrderPictureRow pictureRow, NativeDocumentData nativeDocument);
        Task<ILocalFileInfo> GetLocalFileForPictureAsync(MobileWorkOrderPictureRow pictureRow);
    }
}
