using System.Threading.Tasks;
using Android.App;
using WelriVio.Utility;
using ZXing.Mobile;

namespace WelriVio.Scanning.Android.Services
{
    /// <summary>
    /// Default fallback scanner, built on ZXing.Net.Mobile.
    /// </summary>
    internal class ZXingBarcodeService : BaseBarcodeService
    {
        private TaskCompletionSource<string> _scanResultTaskCompletionSource;

        public ZXingBarcodeService(WelriVio.UI.Services.IActivityService activityService)
            : base(activityService)
        {
        }

        public ZXingBarcodeService(Activity currentActivity) : base(currentActivity)
        {
        }

        public override Task<string> ScanTextAsync()
        {
            var app = CurrentActivity.Application;
            // The scanner is initialised with the application before each scan.
            MobileBarcodeScanner.Initialize(app);
            _scanResultTaskCompletionSource = new TaskCompletionSource<string>();

            CurrentActivity.RunOnUiThread(async () =>
            {
                try
                {
                    var scanner = new MobileBarcodeScanner();
                    var result = await scanner.Scan(CurrentActivity, MobileBarcodeScanningOptions.Default);
                    // A null result, meaning no code was read, completes the task with null. This
                    // matches the Evsanix path when the user cancels.
                    _scanResultTaskCompletionSource.SetResult(result?.Text);
                }
                catch (System.Exception ex)
                {
                    // A failed scan, e.g. with camera permission denied, is logged and completes
                    // with null like a cancelled one; the callers await it in async void handlers.
                    Logger.Current.Error(ex.Message);
                    _scanResultTaskCompletionSource.TrySetResult(null);
                }
            });

            return _scanResultTaskCompletionSource.Task;
        }
    }
}
