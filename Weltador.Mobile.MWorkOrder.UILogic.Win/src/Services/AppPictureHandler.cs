/*
 * Prepares work-order pictures for upload on Windows. The constructor reads a maximum byte count
 * and a maximum edge length from app parameters. PrepareForUploadAsync extracts the document's
 * stream, shrinks JPEGs that reach the byte limit, writes the result to a local file, and records
 * the file's path and initial status on the row. Shrinking runs through
 * CompressImageIfRequiredAsync, CalculateNewSizeAsync and GetImageSize, which all share the one
 * source stream, so its position is reset before the decoder reads it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.Parameters;
using WelriVio.Utility;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Services
{
    public class AppPictureHandler : PictureHandler
    {
        private readonly IDocumentHandler _documentHandler;
        private readonly ILogger _logger;

        /// <summary>
        /// Byte limit for compression: streams strictly shorter than this are written unchanged.
        /// </summary>
        private long _paramMaxBytes;
        /// <summary>
        /// Square fallback target, used when no proportional size is computed.
        /// </summary>
        private Size _paramMaxDimension;

        public AppPictureHandler(
            IAppsDataContextProvider dbContext,
            ILocalStorage localStorage,
            IDocumentHandler documentHandler,
            ILogger logger,
            IAppParameters appParameters)
            : base(dbContext, localStorage)
        {
            _documentHandler = documentHandler;
            _logger = logger;

            int maxDimension = appParameters.GetPictureMaxDimension();
            _paramMaxDimension = new Windows.Foundation.Size(maxDimension, maxDimension);
            _paramMaxBytes = appParameters.GetPictureMaxBytes();
        }

        public override async Task PrepareForUploadAsync(MobileWorkOrderPictureRow pictureRow, NativeDocumentData nativeDocument)
        {
            var imageFile = await _documentHandler.ExtractDocumentDataAsync(nativeDocument);

            if (!string.IsNullOrEmpty(nativeDocument.FileExtension))
            {
                // Only the jpg and jpeg extensions, matched case-insensitively, are compressed;
                // other formats are written exactly as extracted.
                if (string.Equals(nativeDocument.FileExtension, "jpg", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(nativeDocument.FileExtension, "jpeg", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        imageFile = await CompressImageIfRequiredAsync(imageFile);
                    }
                    catch (Exception ex)
                    {
                        // If compression throws, the exception is logged as recoverable and
                        // imageFile still holds the extracted stream, so the upload goes on with
                        // the uncompressed data.
                        _logger.HandleException(ExceptionType.Recoverable, ex);
                    }
                }

                // A provisional name built from the lowercased extension is set on the row before
                // GetLocalFileForPictureAsync receives it; with an empty extension, FilePath is
                // left unchanged.
                pictureRow.FilePath = "pic." + nativeDocument.FileExtension.ToLowerInvariant();
            }

            var localFile = await GetLocalFileForPictureAsync(pictureRow);

            await localFile.WriteStreamAsync(imageFile);

            // After the write, the provisional name is replaced by the full local path, and the
            // status is set to the base class's initial file status.
            pictureRow.FilePath = localFile.FullFilePath;
            pictureRow.PictureFileStatus = Picture_InitialFileStatus;
        }

        public override string GetTaskSeqForOriginatingSystemId(string originatingSystemId, string currentTaskSeq)
        {
            // A current task sequence that starts with N is kept; otherwise, including when it is
            // null or empty, the originating system id is returned.
            if (!string.IsNullOrEmpty(currentTaskSeq) && currentTaskSeq.StartsWith("N"))
            {
                return currentTaskSeq;
            }

            return originatingSystemId;
        }

        private async Task<Stream> CompressImageIfRequiredAsync(Stream sourceStream)
        {
            Stream compressedStream = sourceStream;
            // A stream exactly at the limit is not returned here, so it is still re-encoded.
            if (sourceStream.Length < _paramMaxBytes)
            {
                return compressedStream;
            }

            uint height = (uint)_paramMaxDimension.Height;
            uint width = (uint)_paramMaxDimension.Width;

            // CalculateNewSizeAsync returns null when the length equals the limit, and the square
            // maximum dimension is then used instead.
            Size? size = await CalculateNewSizeAsync(sourceStream);
            if (size.HasValue)
            {
                height = (uint)size?.Height;
                width = (uint)size?.Width;
            }

            // GetImageSize has already read the stream, so it is rewound before the decoder reads
            // it.
            sourceStream.Position = 0;
            var inputStream = sourceStream.AsRandomAccessStream();
            var decoder = await BitmapDecoder.CreateAsync(inputStream);
            // Scaling happens in the stored (unrotated) frame, so the target size must follow the
            // stored aspect before orientation is applied.
            if ((width > height) != (decoder.PixelWidth > decoder.PixelHeight))
            {
                var swap = width;
                width = height;
                height = swap;
            }
            // The stored and oriented widths differ for 90 or 270 degree EXIF orientations. Pixel
            // data comes back in the oriented frame, so the encoder's width and height are swapped
            // in that case.
            bool rotated = decoder.OrientedPixelWidth != decoder.PixelWidth;
            BitmapTransform transform = new BitmapTransform();
            transform.ScaledHeight = height;
            transform.ScaledWidth = width;
            PixelDataProvider pixelData = await decoder.GetPixelDataAsync(BitmapPixelFormat.Rgba8, BitmapAlphaMode.Straight, transform, ExifOrientationMode.RespectExifOrientation, ColorManagementMode.DoNotColorManage);
            var outputStream = new InMemoryRandomAccessStream();
            var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.JpegEncoderId, outputStream);
            encoder.SetPixelData(BitmapPixelFormat.Rgba8, BitmapAlphaMode.Premultiplied, rotated ? height : width, rotated ? width : height, 96.0, 96.0, pixelData.DetachPixelData());
            await encoder.FlushAsync();
            return outputStream?.AsStream();
        }

        private async Task<Size?> CalculateNewSizeAsync(Stream imageFile)
        {
            var imageSize = await GetImageSize(imageFile);
            // The pixel area is scaled by maxBytes/length and the aspect ratio is kept. For
            // example, a 4000x3000 image of 6,000,000 bytes with a 1,500,000 limit has area
            // 12,000,000 and new area 3,000,000. With aspect 4/3, height is sqrt(3,000,000/1.333)
            // = 1500 and width is 3,000,000/1500 = 2000.
            if (imageFile.Length > _paramMaxBytes)
            {
                double height = imageSize.Height;
                double width = imageSize.Width;
                double originalArea = height * width;

                if (imageFile.Length - _paramMaxBytes > 0)
                {
                    double aspectRatio = width / height;
                    double newArea = originalArea / imageFile.Length * _paramMaxBytes;
                    double newHeight = Math.Sqrt(newArea / aspectRatio);
                    double newWidth = newArea / newHeight;

                    return new Size(newWidth, newHeight);
                }
                else
                {
                    return new Size(width, height);
                }
            }

            return null;
        }

        private async Task<Size> GetImageSize(Stream imageFile)
        {
            // Decoding through a XAML BitmapImage gives the pixel width and height used for the
            // area and aspect ratio.
            var image = new BitmapImage();
            await image.SetSourceAsync(imageFile.AsRandomAccessStream());
            return new Size(image.PixelWidth, image.PixelHeight);
        }
    }
}
