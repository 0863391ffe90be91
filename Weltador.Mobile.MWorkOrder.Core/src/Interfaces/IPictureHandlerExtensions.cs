using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Models;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    public static class IPictureHandlerExtensions
    {
        /// <remarks>
        /// It is required to specify FileName property in order to resolve content type on server
        /// However, for some images, like the signature ones it is hard to determine the file name
        /// that's why as a convention we will use "pic.png" and "pic.jpg"
        /// </remarks>
        public static async Task PrepareForUploadAsync(this IPictureHandler pictureHandler, MobileWorkOrderPictureRow pictureRow, PictureFileType type)
        {
            // Existing NativeDocumentData is reused as is and its FileName may be overwritten
            // below; any other value is wrapped.
            var nativeData = pictureRow.NativeImageData as NativeDocumentData;
            if (nativeData == null)
            {
                nativeData = new NativeDocumentData
                {
                    Data = pictureRow.NativeImageData ?? pictureRow.FilePath,
                    FileName = pictureRow.FilePath != null ? System.IO.Path.GetFileName(pictureRow.FilePath) : null
                };
            }

            // Only a missing name gets the fallback; a name taken from FilePath keeps its own
            // extension even if it disagrees with type.
            if (string.IsNullOrEmpty(nativeData.FileName))
            {
                if (type == PictureFileType.PNG)
                {
                    nativeData.FileName = "pic.png";
                }
                else
                {
                    nativeData.FileName = "pic.jpg";
                }
            }

            await pictureHandler.PrepareForUploadAsync(pictureRow, nativeData);
        }
    }
}
