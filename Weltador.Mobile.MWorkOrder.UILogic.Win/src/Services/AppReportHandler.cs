/*
 * Supplies picture bytes to report generation on Windows by reading previously downloaded picture
 * files from a per-user documents folder.
 */
using System;
using Weltador.Mobile.MWorkOrder.Core.Reporting;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Services
{
    public class AppReportHandler : ReportHandler
    {
        private LocalFileHelper _fileHelper;
        public AppReportHandler(IDataHandler data, IUser userInfo) : base(data)
        {
            // Files are scoped per user: the base path is the documents folder combined with the
            // user id.
            string basePath = Path.Combine(data.DocumentsFolderName, userInfo.UserId);
            _fileHelper = new LocalFileHelper(basePath, data.DownloadPictureFolderName, data.UploadPictureFolderName, null);
        }

        protected override async Task<byte[]> GetPictureDataAsync(MobileWorkOrderPictureRow pictureRow)
        {
            // The picture is looked up in the download area by the row's file name and task
            // sequence.
            var storageFile = await _fileHelper.GetSavedFileFromLocalDrive(UILogic.Win.Interfaces.OperationType.Download, pictureRow.GetFileName(), pictureRow.TaskSeq.Value);
            // A missing file yields null rather than an exception.
            if (storageFile == null)
                return null;
            using (IRandomAccessStreamWithContentType stream = await storageFile.OpenReadAsync())
            using (DataReader dataReader = new DataReader(stream))
            {
                // The whole file is read at once: the buffer is sized to the stream, LoadAsync
                // loads that many bytes into the reader, and ReadBytes copies them into the array.
                byte[] data = new byte[stream.Size];
                await dataReader.LoadAsync((uint)stream.Size);
                dataReader.ReadBytes(data);
                return data;
            }
        }
    }
}
