/*
 * Declares the transport used for attachments. It uploads a stream with query parameters, a binary
 * column and an ETag, and downloads into a response stream. It also exposes the device identity
 * and whether the transport is online.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace WelriVio.Services.Attachments
{
    public interface IAttachmentComms
    {
        int DeviceId { get; }

        Task UploadFile(string resourceName, Dictionary<string, object> queryParams, string binaryColumn, Stream stream, string eTag, bool offline = true, string fileName = null);
        Task<ReponseStream> DownloadFile(string resourceName, Dictionary<string, object> queryParams);

        bool IsOnline { get; }
    }
}
