/*
 * Adds the Android-specific steps of picture upload on top of the base PictureHandler. When the
 * base returns no upload stream, the image at the row's FilePath is decoded and re-encoded as JPEG
 * into memory. PrepareForUploadAsync copies a native document into a local file, then points the
 * picture row at that file and resets its status. It changes FilePath twice: first to carry the
 * extension, then to the full local path.
 */
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Services
{
    class AppPictureHandler : PictureHandler
    {
        private readonly IDocumentHandler _documentHandler;
        private readonly ILogger _logger;

        public AppPictureHandler(IAppsDataContextProvider dbContext, ILocalStorage localStorage, IDocumentHandler documentHandler, ILogger logger) : base(dbContext, localStorage)
        {
            _documentHandler = documentHandler;
            _logger = logger;
        }

        public override async Task<Stream> GetStreamForPictureUploadAsync(MobileWorkOrderPictureRow pictureRow)
        {
            var cacheStream = await base.GetStreamForPictureUploadAsync(pictureRow);
            
            // A null from the base means it supplied no stream for this row, so the file at
            // FilePath is decoded instead.
            if (cacheStream == null)
            {
                 var bitmap = await BitmapFactory.DecodeFileAsync(pictureRow.FilePath);
                // Compress 95% into memory
                if (bitmap != null)
                {
                    cacheStream = new MemoryStream();
                    await bitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, 95, cacheStream);
                    // Compression leaves the position at the end of the data, so the stream is
                    // rewound for the reader to start at the first byte.
                    cacheStream.Position = 0;
                }
            }
            
            // Still null when the base gave nothing and the file could not be decoded into a
            // bitmap.
            return cacheStream;
        }

        /// <summary>
        /// The lower-cased extension is put on FilePath before GetLocalFileForPictureAsync is
        /// called, so the row carries it when the local file is requested. With an empty extension,
        /// FilePath keeps its previous value at that point.
        /// </summary>
        public override async Task PrepareForUploadAsync(MobileWorkOrderPictureRow pictureRow, NativeDocumentData nativeDocument)
        {
            // Extract the document to the cache folder
            Stream stream = await _documentHandler.ExtractDocumentDataAsync(nativeDocument);
            // Server wants to know the resource format
            if (!string.IsNullOrEmpty(nativeDocument.FileExtension))
                pictureRow.FilePath = $"pic.{nativeDocument.FileExtension.ToLowerInvariant()}";
            // Write the document data to a locally owned file
            var file = await GetLocalFileForPictureAsync(pictureRow);
            // The extracted document data becomes the content of the local file before the row is
            // repointed at it.
            await file.WriteStreamAsync(stream);
            // Set the new file path on the picture
            pictureRow.FilePath = file.FullFilePath;
            // The status returns to the base class's initial value once the row refers to the new
            // local file.
            pictureRow.PictureFileStatus = Picture_InitialFileStatus;
        }
    }
}
