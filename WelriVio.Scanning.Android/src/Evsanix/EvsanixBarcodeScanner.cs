/*
 * Hosts a full-screen barcode scanning activity. Its picker is licensed with the key passed in the
 * launching intent and is set up to read every symbology. On resume it starts the picker, first
 * asking for camera permission on API 23 and later; the permission callback starts it too, unless
 * _scanPaused shows the activity paused meanwhile. DidScan returns the first new code in the
 * result intent, raises the static BarcodeFound event and finishes, while a back press raises the
 * same event with null.
 */
using System;
using System.Linq;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using WelriVio.Scanning.Android.Helpers;
using DraveLix.Android;
using DraveLix.Android.Recognition;

namespace WelriVio.Scanning.Android.Evsanix
{
    [Activity]
    public class EvsanixBarcodeScanner : Activity, IOnScanListener
    {
        /// <summary>
        /// Request code for the camera permission request; OnRequestPermissionsResult handles only
        /// this code and passes any other to the base class.
        /// </summary>
        private const int CameraRequestPermission = 0;
        // Member variables to store views or activity objects required later on.
        private BarcodePicker _picker;

        // Holds the state of the scanner
        private bool _scanPaused;
        // Tells if we have already asked user for camera permission and he has denied it
        private bool _userDeniedCameraAccess;
        private readonly String _tag = typeof(EvsanixBarcodeScanner).AssemblyQualifiedName;
        private const short MaxSymbolCounts = 50;
        private string _appKey;

        /// <summary>
        ///     Gets the last scanned barcode.
        /// </summary>
        /// <value>
        ///     The last scanned barcode.
        /// </value>
        public string LastScannedBarcode { get; protected set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Window features must be requested before SetContentView, which runs at the end of
            // this method.
            RequestWindowFeature(WindowFeatures.NoTitle);
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);

            // The key is applied to the license before any scan settings or picker are built.
            _appKey = Intent.GetStringExtra(BarcodeScanningHelper.IntentScanAppKey);
            EvsanixLicense.AppKey = _appKey;

            var scanSettings = ScanSettings.Create();
            foreach (int i in Barcode.AllSymbologies)
            {
                SymbologySettings symbologySetting = scanSettings.GetSymbologySettings(i);
                // Enumerable.Range(0, 50) yields 0 to 49, so each symbology accepts codes of 0
                // through 49 symbols; the same array is rebuilt for every symbology.
                var activeSymbolCounts = Enumerable.Range(0, MaxSymbolCounts).Select(n => (short)n).ToArray();
                symbologySetting.SetActiveSymbolCounts(activeSymbolCounts);
                scanSettings.SetSymbologyEnabled(i, true);
            }

            scanSettings.RestrictedAreaScanningEnabled = false;

            _picker = new BarcodePicker(this, scanSettings);
            _picker.SetOnScanListener(this);

            SetContentView(_picker);
        }

        protected override void OnResume()
        {
            // Cleared first so a permission result arriving after this resume is allowed to start
            // the picker.
            _scanPaused = false;
            // Runtime permission requests exist from API 23; on older versions the camera
            // permission is granted at install, so the picker starts at once.
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                TryGetPermissions();
            }
            else
            {
                _picker.StartScanning();
            }

            base.OnResume();
        }

        protected override void OnPause()
        {
            // The flag is set after the picker stops, so a permission grant arriving while paused
            // leaves it stopped until the next resume.
            _picker.StopScanning();
            GC.Collect();
            base.OnPause();
            _scanPaused = true;
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            // A null barcode tells subscribers the scan was cancelled; EvsanixBarcodeService
            // completes its pending task with it.
            BarcodeDetected?.Invoke(this, null);
            Finish();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == CameraRequestPermission)
            {
                if (grantResults.Any() && grantResults[0] == Permission.Granted)
                {
                    _userDeniedCameraAccess = false;
                    if (!_scanPaused)
                    {
                        _picker.StartScanning();
                    }
                }
                else
                {
                    // Remembered so later resumes of this activity instance do not ask again, and
                    // the picker stays stopped.
                    _userDeniedCameraAccess = true;
                }
                return;
            }

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        ///     Should only be called for API 23 and greator devices
        /// </summary>
        private void TryGetPermissions()
        {
            Log.Debug(_tag, "Getting camera permission");
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) != (int)Permission.Granted)
            {
                Log.Debug(_tag, "Permission not granted. Requesting..");
                if (!_userDeniedCameraAccess){ RequestPermissions(new []{ Manifest.Permission.Camera }, CameraRequestPermission); }
            }
            else
            {
                Log.Debug(_tag, "Camera permission granted!");
                _picker.StartScanning();
            }
        }

        protected void StartScanning()
        {
            _picker.StartScanning();
        }

        protected void StopScanning()
        {
            _picker.StopScanning();
        }

        public virtual void DidScan(IScanSession session)
        {
            // Sessions without new codes are ignored; when several codes arrive at once, only the
            // first is returned.
            if (session.NewlyRecognizedCodes.Any())
            {
                var barcode = session.NewlyRecognizedCodes[0];

                LastScannedBarcode = barcode.Data;
                Intent.PutExtra(BarcodeScanningHelper.IntentScanResult, barcode.Data);
                Intent.PutExtra(BarcodeScanningHelper.IntentScanResultFormat, barcode.SymbologyName);
                Intent.PutExtra(BarcodeScanningHelper.IntentScanResultsBytes, barcode.GetRawData());
                // This literal matches BarcodeScanningHelper.IntentScanResultOrientation; the
                // value is the current configuration orientation cast to int.
                Intent.PutExtra("SCAN_RESULT_ORIENTATION", (int)(Resources.Configuration.Orientation));

                // The launching intent is reused as the result, so it still carries the app key
                // extra along with the scan extras.
                SetResult(Result.Ok, Intent);
                session.StopScanning();
                _scanPaused = true;

                BarcodeDetected?.Invoke(this, barcode.Data);
                GC.Collect();
                Finish();
            }
        }

        /// <summary>
        /// Static so handlers can be attached before the activity is created; BarcodeFound is the
        /// public way to add and remove them.
        /// </summary>
        private static event EventHandler<string> BarcodeDetected;

        /// <summary>
        ///     Fired when any barcode found.
        /// </summary>
        public static event EventHandler<string> BarcodeFound
        {
            add { BarcodeDetected += value; }
            remove { BarcodeDetected -= value; }
        }
    }
}
