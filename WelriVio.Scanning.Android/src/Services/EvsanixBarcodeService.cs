/*
 * Returns barcode text by launching EvsanixBarcodeScanner for result and completing a pending task
 * from the scanner's static BarcodeFound event. When no usable key is available, it hands the
 * whole scan to a fallback, ZXingBarcodeService unless another is given. A service built with an
 * explicit activity keeps its given key, while one built from an activity service re-reads the key
 * from app parameters on every scan.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using WelriVio.Framework;
using WelriVio.Framework.Parameters;
using WelriVio.Framework.Services;
using WelriVio.Scanning.Android.Evsanix;
using WelriVio.UI.Services;
using WelriVio.Utility;
using ZXing.Mobile;

namespace WelriVio.Scanning.Android.Services
{
    /// <summary>
    /// Uses Evsanix when a usable key is present and otherwise delegates to the fallback, which is
    /// ZXing by default. The Evsanix result arrives through the scanner activity's static event.
    /// </summary>
    public class EvsanixBarcodeService : BaseBarcodeService
    {
        private readonly IBarcodeService _fallbackBarcodeService;
        private IAppParameters _appParameters;
        /// <summary>
        /// Replaced on each Evsanix scan; the event handler completes whichever source is current.
        /// </summary>
        private TaskCompletionSource<string> _scanResultTaskCompletionSource;
        private string _evsanixAppKey;

        public EvsanixBarcodeService(IActivityService activityService, IBarcodeService fallbackBarcodeService = null)
            : base(activityService)
        {
            EvsanixBarcodeScanner.BarcodeFound += OnBarcodeFound;
            _fallbackBarcodeService = fallbackBarcodeService ?? new ZXingBarcodeService(activityService);
        }

        public EvsanixBarcodeService(Activity currentActivity, string evsanixAppKey, IBarcodeService fallbackBarcodeService = null)
            : base(currentActivity)
        {
            EvsanixBarcodeScanner.BarcodeFound += OnBarcodeFound;
            _evsanixAppKey = evsanixAppKey;
            _fallbackBarcodeService = fallbackBarcodeService ?? new ZXingBarcodeService(currentActivity);
        }

        public override Task<string> ScanTextAsync()
        {
            // try to get new scanner app key
            if (!StartedExternally)
            {
                // Resolved once and kept; if resolution fails the key stays null and every scan
                // uses the fallback.
                if (_appParameters == null)
                {
                    Resolver.TryResolve(out _appParameters);
                }
                _appParameters?.ReloadParameters();
                // Overwritten on each call, so a key changed in the reloaded parameters takes
                // effect on the next scan.
                _evsanixAppKey = _appParameters?.GetEvsanixAppKey();
            }
            // if we don't have license (or demo), than use another camera implementation
            if (string.IsNullOrEmpty(_evsanixAppKey) ||
                _evsanixAppKey.Equals("null", StringComparison.OrdinalIgnoreCase) ||
                _evsanixAppKey.Equals("*", StringComparison.OrdinalIgnoreCase) ||
                _evsanixAppKey.Equals("<app key>", StringComparison.OrdinalIgnoreCase))
            {
                // Keys matched case-insensitively, such as "NULL" or "*", also lead here; the
                // fallback's task is returned as is.
                return _fallbackBarcodeService.ScanTextAsync();
            }
            _scanResultTaskCompletionSource = new TaskCompletionSource<string>();
            CurrentActivity.RunOnUiThread(() =>
            {
                var intent = new Intent(CurrentActivity.ApplicationContext, typeof(EvsanixBarcodeScanner));
                intent.AddCategory(Intent.CategoryDefault);
                intent.PutExtra("SCAN_APP_KEY", _evsanixAppKey);
                // The literals match BarcodeScanningHelper.IntentScanAppKey and ScanRequestCode.
                CurrentActivity.StartActivityForResult(intent, 4078);
            });
            // Completes with the scanned text, or with null when the user backs out of the
            // scanner.
            return _scanResultTaskCompletionSource.Task;
        }

        public override void Dispose()
        {
            EvsanixBarcodeScanner.BarcodeFound -= OnBarcodeFound;
            _scanResultTaskCompletionSource = null;
        }

        private void OnBarcodeFound(object sender, string barcode)
        {
            // Completes the current scan's task with the barcode, or with the null sent on back
            // press.
            _scanResultTaskCompletionSource.SetResult(barcode);
        }
    }
}
