using System;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using WelriVio.UI.Services;
using WelriVio.Utility;
using ZXing;
using ZXing.Common;

namespace WelriVio.Scanning.Android.Services
{
    /// <summary>
    /// Shared base for the scanners. It supplies the current activity and QR code generation, and
    /// subclasses implement ScanTextAsync.
    /// </summary>
    public abstract class BaseBarcodeService : IBarcodeService, IDisposable
    {
        private readonly Activity _currentActivity;
        private readonly IActivityService _activityService;
        /// <summary>
        /// An activity passed in directly wins. Otherwise the activity service is asked on every
        /// access, so the value follows the app's current screen.
        /// </summary>
        protected Activity CurrentActivity => _currentActivity ?? _activityService?.CurrentActivity;
        /// <summary>
        /// True only when the service was built with an explicit activity. In that case the Evsanix
        /// service keeps the key it was given.
        /// </summary>
        protected bool StartedExternally => _currentActivity != null;

        protected BaseBarcodeService(IActivityService activityService)
        {
            _activityService = activityService;
        }
         
        protected BaseBarcodeService(Activity currentActivity)
        {
            _currentActivity = currentActivity;
        }

        /// <summary>
        ///     Creates the qr code.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="height">The height.</param>
        /// <param name="width">The width.</param>
        /// <returns></returns>
        public virtual async Task<byte[]> CreateQRCode(string data, int height, int width)
        {
            // Encoding runs on a thread-pool thread so the caller's thread is not blocked while
            // the image is written.
            var qrImg = await Task.Run(() =>
            {
                var writer = new BarcodeWriter
                {
                    Format = BarcodeFormat.QR_CODE,
                    Options = new EncodingOptions
                    {
                        Height = height,
                        Width = width
                    }
                };

                using (var stream = new System.IO.MemoryStream())
                {
                    writer.Write(data).Compress(Bitmap.CompressFormat.Png, 100, stream);
                    return stream.ToArray();
                }
            });

            return qrImg;
        }

        public virtual void Dispose()
        {
        }

        public abstract Task<string> ScanTextAsync();
    }
}
