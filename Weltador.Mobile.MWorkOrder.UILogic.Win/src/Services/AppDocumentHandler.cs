/*
 * Provides Windows implementations of document operations: it turns stored documents into readable
 * streams, opens files in their default app, picks files through a picker or the camera, and
 * scales images down. The picker and camera paths return a NativeDocumentData whose Data is a
 * StorageFile, and ExtractDocumentDataAsync later turns that file, a path string or a byte array
 * into a stream. Camera photos pass through MediaFileHelper, where ResizeImageAsync calls
 * ResizeFullImageAsync, which asks CalculateNewSizeAsync for a target size, which in turn reads
 * size and dimensions through GetFileSizeAsync. Most failures are logged and reported as null or
 * false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Media.Capture;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.System;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework;
using WelriVio.Framework.Parameters;
using WelriVio.Utility;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Services;

/// <summary>
/// Passes the shared services to DocumentHandler and overrides its document operations with Windows
/// Storage, picker, camera, launcher and imaging APIs.
/// </summary>
public class AppDocumentHandler : DocumentHandler
{
    /// <summary>
    /// The same logger also goes to the base constructor; it is always called here with ?., so a
    /// null logger only skips logging.
    /// </summary>
    private readonly ILogger    _logger;
    /// <summary>
    /// Supplies the byte and dimension limits applied to camera photos.
    /// </summary>
    private readonly IAppParameters _appParameters;

    public AppDocumentHandler(IAppsDataContextProvider dbContext, ILocalStorage localStorage, ISyncController syncController, IEventAggregator eventAggregator,
        ILogger logger, IAppParameters appParameters)
        : base(dbContext, localStorage, syncController, eventAggregator, logger)
    {
        _logger         = logger;
        _appParameters  = appParameters;
    }

    /// <summary>
    /// An image within both limits comes back unchanged. A larger one is scaled down, keeping its
    /// aspect ratio, to at most maxWidth pixels wide and to an area estimated to fit maxBytes, and
    /// is re-encoded as JPEG.
    /// </summary>
    public override async Task<Stream> CompressImageIfRequiredAsync(byte[] data, int maxWidth, int maxBytes)
    {
        // The decoder is created before the limit test only to read the pixel width; the early
        // return wraps the original bytes in a fresh stream.
        var decoder = await BitmapDecoder.CreateAsync(new MemoryStream(data).AsRandomAccessStream());
        if (data.Length <= maxBytes && decoder.PixelWidth <= maxWidth)
        {
            return new MemoryStream(data);
        }

        // Example: 4000 px wide, 2,000,000 bytes, maxWidth 1600, maxBytes 500,000 gives min(0.4,
        // sqrt(0.25) = 0.5) = 0.4, so a 4000x3000 image becomes 1600x1200. The square root is used
        // because byte count is taken to follow pixel area.
        var scale = Math.Min((double)maxWidth / decoder.PixelWidth, Math.Sqrt((double)maxBytes / data.Length));
        // Min(1, scale) keeps the image from being enlarged, Max(1, ...) keeps each side at least
        // one pixel, and the uint cast truncates any fraction.
        var width = (uint)Math.Max(1, decoder.PixelWidth * Math.Min(1, scale));
        var height = (uint)Math.Max(1, decoder.PixelHeight * Math.Min(1, scale));
        var transform = new BitmapTransform { ScaledWidth = width, ScaledHeight = height };
        // Pixels stay in the stored layout, so they match the PixelWidth and PixelHeight the scale
        // was computed from.
        var pixelData = await decoder.GetPixelDataAsync(BitmapPixelFormat.Rgba8, BitmapAlphaMode.Straight, transform, ExifOrientationMode.IgnoreExifOrientation, ColorManagementMode.DoNotColorManage);

        var output = new InMemoryRandomAccessStream();
        var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.JpegEncoderId, output);
        // Width and height must equal the transform's scaled size, since the detached buffer holds
        // exactly that many RGBA pixels.
        encoder.SetPixelData(BitmapPixelFormat.Rgba8, BitmapAlphaMode.Straight, width, height, 96.0, 96.0, pixelData.DetachPixelData());
        await encoder.FlushAsync();
        // Rewinds past the encoder's writes so the caller reads the JPEG from its start.
        output.Seek(0);
        return output.AsStream();
    }

    public override async Task<Stream> ExtractDocumentDataAsync(NativeDocumentData nativeDocument)
    {
        // Data may hold a StorageFile, a path string or a byte array; the cases are tried in that
        // order.
        StorageFile file = nativeDocument.Data as StorageFile;
            
        try
        {
            if (file == null)
            {
                var filePath = nativeDocument.Data as string;
                if (!string.IsNullOrEmpty(filePath))
                {
                    file = await StorageFile.GetFileFromPathAsync(filePath);
                }
            }
        }
        catch (Exception ex)
        {
            // A path that cannot be opened leaves file null; the string then fails the byte[]
            // test, so the method returns null.
            _logger?.Warning($"File: {nativeDocument?.FileName}, access deined.");
            _logger?.HandleException(ExceptionType.Unhandled, ex);
        }

        if (file != null)
        {
            // The caller receives an open read stream and is responsible for disposing it.
            var imageStream = await file.OpenReadAsync();
            return imageStream.AsStreamForRead();
        }

        if (nativeDocument.Data is byte[] bytes)
        {
            // The false flag makes the wrapper read-only over the caller's array.
            return new MemoryStream(bytes, false);
        }

        return null;
    }

    public override async Task<bool> OpenDocumentAsync(ILocalFileInfo localFile)
    {
        bool returnResult = false;

        try
        {
            var file = await localFile.GetStorageFileAsync();

            if (file != null)
            {
                // Returns the launcher's report of whether the file was started; no file or an
                // exception yields false.
                return await Launcher.LaunchFileAsync(file);
            }
        }
        catch (Exception ex)
        {
            _logger?.HandleException(ExceptionType.Unhandled, ex);
        }

        return returnResult;
    }

    public override async Task<NativeDocumentData> SelectDocumentFromGalleryAsync(params string[] possibleExtensions)
    {
        try
        {
            if (possibleExtensions != null)
            {
                // Adds a missing leading dot, so "pdf" becomes ".pdf" while ".jpg" is unchanged.
                possibleExtensions = possibleExtensions.Select(x => x.StartsWith(".") ? x : "." + x).ToArray();
            }

            var picker = new FileOpenPicker();
            picker.ViewMode = PickerViewMode.List;
            picker.SuggestedStartLocation = PickerLocationId.PicturesLibrary;

            if (possibleExtensions != null && possibleExtensions.Length > 0)
            {
                foreach (var ext in possibleExtensions)
                {
                    picker.FileTypeFilter.Add(ext);
                }
            }
            else
            {
                // With no extensions, or an empty array, the picker accepts any file type.
                picker.FileTypeFilter.Add("*");
            }

            var file = await picker.PickSingleFileAsync();
            // A null file means the user cancelled the picker.
            if (file != null)
            {
                var result = new NativeDocumentData();
                result.Data = file;
                result.FileName = file.Name;
                var props = await file.GetBasicPropertiesAsync();
                result.ContentSize = (long)props.Size;
                return result;
            }
        }
        catch (Exception ex)
        {
            _logger?.HandleException(ExceptionType.Unhandled, ex);
        }
        // Null covers both cancellation and any logged exception.
        return null;
    }

    public override async Task<NativeDocumentData> SelectDocumentFromCameraAsync()
    {
        try
        {
            var photoCaptureDialog = new CameraCaptureUI();
            photoCaptureDialog.PhotoSettings.Format = CameraCaptureUIPhotoFormat.Jpeg;

            // Limits are read before the capture UI opens, so a parameter failure aborts before
            // any photo is taken.
            int maxBytes = _appParameters.GetPictureMaxBytes();
            int maxDimension = _appParameters.GetPictureMaxDimension();

            StorageFile file = await photoCaptureDialog.CaptureFileAsync(CameraCaptureUIMode.Photo);

            if (file != null)
            {
                var helper = new MediaFileHelper(maxBytes, maxDimension);  
                // The result may be the original capture or a resized copy in the temporary
                // folder.
                file = await helper.ResizeImageAsync(file);

                var result = new NativeDocumentData();
                result.Data = file;
                // The display name is fixed whatever name the stored file has.
                result.FileName = "Camera Document.jpg";
                var props = await file.GetBasicPropertiesAsync();
                result.ContentSize = (long)props.Size;
                return result;
            }
        }
        catch (Exception ex)
        {
            _logger?.HandleException(ExceptionType.Unhandled, ex);
        }
        return null;
    }

    public override bool CanSelectDocumentFromCamera()
    {
        // Camera selection is reported as available without checking for a camera.
        return true;
    }

    /// <summary>
    /// Scales a captured photo toward a byte limit, falling back to a square dimension box when no
    /// byte-based size can be derived.
    /// </summary>
    private class MediaFileHelper
    {
        private ulong _paramMaxBytes;
        private Windows.Foundation.Size _maxImageSize;

        public MediaFileHelper(int paramMaxBytes, int paramMaxDimension) 
        {
            _paramMaxBytes = (ulong)paramMaxBytes;
            // The dimension limit is applied to both sides, giving a square box.
            _maxImageSize = new Windows.Foundation.Size(paramMaxDimension, paramMaxDimension);
        }

        public async Task<StorageFile> ResizeImageAsync(StorageFile imageFile)
        {
            // First pass; if the result still exceeds the byte limit, one more pass runs on the
            // resized file, so there are at most two passes and the final file can still be larger
            // than the limit.
            StorageFile tempFile = await ResizeFullImageAsync(imageFile);

            FileSize fileSize = await GetFileSizeAsync(tempFile);

            if (fileSize.FileByteSize.HasValue == true && fileSize.FileByteSize.Value > _paramMaxBytes)
            {
                tempFile = await ResizeFullImageAsync(tempFile);
            }

            return tempFile;
        }

        private async Task<FileSize> GetFileSizeAsync(StorageFile imageFile)
        {
            // For a null file both properties stay null.
            var fileSize = new FileSize();

            if (imageFile != null)
            {
                var basicProp = await imageFile.GetBasicPropertiesAsync();
                fileSize.FileByteSize = basicProp.Size;
                using (var stream = await imageFile.OpenAsync(FileAccessMode.Read))
                {
                    // Pixel dimensions come from loading the image into a XAML BitmapImage.
                    var memoryImage = new Windows.UI.Xaml.Media.Imaging.BitmapImage();
                    await memoryImage.SetSourceAsync(stream);

                    var height = memoryImage.PixelHeight;
                    var width = memoryImage.PixelWidth;

                    fileSize.DimensionSize = new Windows.Foundation.Size(width, height);
                }
            }

            return fileSize;
        }

        private async Task<Windows.Foundation.Size?> CalculateNewSizeAsync(StorageFile imageFile)
        {
            var fileSize = await GetFileSizeAsync(imageFile);

            // Unknown size or a file within the limit yields the square box; this also covers a
            // file exactly at the limit, which ResizeFullImageAsync still resizes.
            if (fileSize.FileByteSize.HasValue == false || fileSize.FileByteSize.Value <= _paramMaxBytes) 
            {
                return new Windows.Foundation.Size(_maxImageSize.Width, _maxImageSize.Height);
            }

            if (fileSize.DimensionSize.HasValue == false) 
            {
                return new Windows.Foundation.Size(_maxImageSize.Width, _maxImageSize.Height);
            }

            var currentHeight = fileSize.DimensionSize.Value.Height;
            var currentWidth = fileSize.DimensionSize.Value.Width;
            var totalPixels = currentHeight * currentWidth;

            if ((double)fileSize.FileByteSize.Value - (double)_paramMaxBytes <= 0) 
            {
                return new Windows.Foundation.Size(currentWidth, currentHeight);
            }

            var aspectRatio = currentWidth / currentHeight;
            // Assumes bytes scale with pixel count. Example: 4000x3000 = 12,000,000 px at
            // 6,000,000 bytes with a 1,500,000 limit gives 3,000,000 px; aspect 1.333 gives height
            // sqrt(2,250,000) = 1500 and width 2000.
            var requiredPixels = ((totalPixels / fileSize.FileByteSize.Value) * _paramMaxBytes);
            var newHeight = Math.Sqrt(requiredPixels / aspectRatio);
            var newWidth = requiredPixels / newHeight;

            return new Windows.Foundation.Size(newWidth, newHeight);
        }

        private async Task<StorageFile> ResizeFullImageAsync(StorageFile sourceFile)
        {
            // The temporary copy gets a prefix, and GenerateUniqueName avoids overwriting earlier
            // copies with the same name.
            string fileName = $"MW_{sourceFile.Name}";
            var imageFile = await ApplicationData.Current.TemporaryFolder.CreateFileAsync(fileName, CreationCollisionOption.GenerateUniqueName);

            using (var sourceStream = await sourceFile.OpenAsync(FileAccessMode.Read))
            {
                // Files under the byte limit are returned as they are, without re-encoding.
                if (sourceStream.Size >= _paramMaxBytes)
                {
                    uint newHeight = (uint)_maxImageSize.Height;
                    uint newWidth = (uint)_maxImageSize.Width;

                    var newSize = await CalculateNewSizeAsync(sourceFile);
                    if (newSize.HasValue)
                    {
                        newHeight = (uint)newSize.Value.Height;
                        newWidth = (uint)newSize.Value.Width;
                    }

                    var decoder = await Windows.Graphics.Imaging.BitmapDecoder.CreateAsync(sourceStream);
                    var newTransform = new Windows.Graphics.Imaging.BitmapTransform();

                    // Scaling happens in the stored (unrotated) frame, so the target size must
                    // follow the stored aspect before orientation is applied.
                    if ((newWidth > newHeight) != (decoder.PixelWidth > decoder.PixelHeight))
                    {
                        var swap = newWidth;
                        newWidth = newHeight;
                        newHeight = swap;
                    }
                    // True when the EXIF orientation turns the image a quarter turn, making the
                    // displayed width differ from the stored width.
                    bool rotated = decoder.OrientedPixelWidth != decoder.PixelWidth;

                    newTransform.ScaledHeight = newHeight;
                    newTransform.ScaledWidth = newWidth;

                    // With orientation respected, the returned pixels are in the displayed frame,
                    // so a rotated image comes back with scaled width and height exchanged.
                    var pixelData = await decoder.GetPixelDataAsync(
                        Windows.Graphics.Imaging.BitmapPixelFormat.Rgba8,
                        Windows.Graphics.Imaging.BitmapAlphaMode.Straight,
                        newTransform,
                        Windows.Graphics.Imaging.ExifOrientationMode.RespectExifOrientation,
                        Windows.Graphics.Imaging.ColorManagementMode.DoNotColorManage);

                    using (var finalStream = await imageFile.OpenAsync(FileAccessMode.ReadWrite))
                    {
                        var encoder = await Windows.Graphics.Imaging.BitmapEncoder.CreateAsync(
                            Windows.Graphics.Imaging.BitmapEncoder.JpegEncoderId,
                            finalStream);

                        // Example: a 4000x3000 stored image with a quarter-turn orientation and
                        // target 2000x1500 yields pixels 1500 wide by 2000 high, so the encoder
                        // receives width 1500 and height 2000.
                        encoder.SetPixelData(
                            Windows.Graphics.Imaging.BitmapPixelFormat.Rgba8,
                            Windows.Graphics.Imaging.BitmapAlphaMode.Premultiplied,
                            rotated ? newHeight : newWidth,
                            rotated ? newWidth : newHeight,
                            96.0d,
                            96.0d,
                            pixelData.DetachPixelData());

                        await encoder.FlushAsync();
                    }
                }
                else
                {
                    return sourceFile;
                }
            }

            return imageFile;
        }

        /// <summary>
        /// Loads the whole file into one array sized from the stream length, through a DataReader.
        /// </summary>
        public async Task<byte[]> ReadFile(StorageFile file)
        {
            byte[] fileBytes = null;

            using (var stream = await file.OpenReadAsync())
            {
                fileBytes = new byte[stream.Size];

                using (var reader = new Windows.Storage.Streams.DataReader(stream))
                {
                    await reader.LoadAsync((uint)stream.Size);
                    reader.ReadBytes(fileBytes);
                }
            }

            return fileBytes;
        }

        /// <summary>
        /// Holds the byte size and pixel dimensions read by GetFileSizeAsync, each null when
        /// unknown.
        /// </summary>
        public class FileSize
        {
            public Windows.Foundation.Size? DimensionSize { get; set; }

            public ulong? FileByteSize { get; set; }
        }
    }
}
