/*
 * Reads, shrinks and opens documents on Android for the shared document handler it extends.
 * Picking goes through PickAsync, which starts a picker activity on the current screen and wraps
 * the returned content URI. ExtractDocumentDataAsync later turns that URI, or a stream, byte array
 * or file path, into a stream. CompressImageIfRequiredAsync scales wide images and re-encodes them
 * as JPEG, and OpenDocumentAsync hands a local file to another app through a file provider URI.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.Webkit;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Services
{
    /// <summary>
    /// Android document handler: documents are picked from the device's documents or taken with the
    /// camera, read through the content resolver, and opened in the app the device offers for them.
    /// </summary>
    class AppDocumentHandler : DocumentHandler
    {
        private readonly IActivityService _activityService;

        public AppDocumentHandler(IAppsDataContextProvider dbContext, ILocalStorage localStorage, ISyncController syncController,
            IEventAggregator eventAggregator, ILogger logger, IActivityService activityService)
            : base(dbContext, localStorage, syncController, eventAggregator, logger)
        {
            _activityService = activityService;
        }

        public override Task<Stream> ExtractDocumentDataAsync(NativeDocumentData nativeDocument)
        {
            switch (nativeDocument.Data)
            {
                case Stream stream:
                    return Task.FromResult(stream);
                case byte[] bytes:
                    return Task.FromResult<Stream>(new MemoryStream(bytes));
                // URIs from PickAsync land here and are read through the content resolver.
                case Android.Net.Uri uri:
                    return Task.FromResult(Application.Context.ContentResolver.OpenInputStream(uri));
                default:
                    // Any other Data is taken as a file path; a value that is not a string throws
                    // InvalidCastException.
                    return Task.FromResult<Stream>(File.OpenRead((string)nativeDocument.Data));
            }
        }

        public override async Task<Stream> CompressImageIfRequiredAsync(byte[] data, int maxWidth, int maxBytes)
        {
            var bitmap = await BitmapFactory.DecodeByteArrayAsync(data, 0, data.Length);
            // Undecodable data, or an image within both limits (say 800 wide with max 1024, 300 KB
            // with max 500 KB), is returned unchanged.
            if (bitmap == null || (bitmap.Width <= maxWidth && data.Length <= maxBytes))
            {
                return new MemoryStream(data);
            }

            if (bitmap.Width > maxWidth)
            {
                // Keeps the aspect ratio: 4000x3000 with maxWidth 1000 gives height 3000*1000/4000
                // = 750.
                bitmap = Bitmap.CreateScaledBitmap(bitmap, maxWidth, bitmap.Height * maxWidth / bitmap.Width, true);
            }
            var stream = new MemoryStream();
            // When only the byte limit is exceeded, no scaling happens and the quality 90 JPEG
            // re-encode alone reduces the size.
            await bitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, 90, stream);
            // Rewinds so readers start at the first byte.
            stream.Position = 0;
            return stream;
        }

        public override Task<bool> OpenDocumentAsync(ILocalFileInfo file)
        {
            var activity = _activityService.CurrentActivity;
            var uri = Utils.FileProvider.GetUriForFile(activity, new Java.IO.File(file.FullFilePath));
            // MimeTypeMap expects a bare lowercase extension, such as "pdf" from ".PDF".
            var extension = System.IO.Path.GetExtension(file.FullFilePath)?.TrimStart('.').ToLowerInvariant();
            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(uri, MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension));
            // Lets the receiving app read the file provider URI.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            activity.StartActivity(intent);
            return Task.FromResult(true);
        }

        public override async Task<NativeDocumentData> SelectDocumentFromGalleryAsync(params string[] possibleExtensions)
        {
            var mimeTypes = possibleExtensions.Select(e => MimeTypeMap.Singleton.GetMimeTypeFromExtension(e.TrimStart('.').ToLowerInvariant()))
                .Where(m => m != null).Distinct().ToArray();
            var intent = new Intent(Intent.ActionGetContent);
            intent.SetType(mimeTypes.Length == 1 ? mimeTypes[0] : "*/*");
            intent.AddCategory(Intent.CategoryOpenable);
            return await PickAsync(intent);
        }

        public override async Task<NativeDocumentData> SelectDocumentFromCameraAsync()
        {
            return await PickAsync(new Intent(MediaStore.ActionImageCapture));
        }

        /// <summary>
        /// Starts the picker and returns what it handed back, or null when it was cancelled.
        /// </summary>
        private async Task<NativeDocumentData> PickAsync(Intent intent)
        {
            // The current activity must be an UmaActivity, or the cast throws
            // InvalidCastException.
            var activity = (UmaActivity)_activityService.CurrentActivity;
            var result = await activity.StartActivityForResultAsync(intent);
            var uri = result.ResultCode == Result.Ok ? result.Data?.Data : null;
            // The URI itself is kept as Data, so the content is read later through
            // ExtractDocumentDataAsync.
            return uri == null ? null : new NativeDocumentData { FileName = uri.LastPathSegment, Data = uri };
        }
    }
}
