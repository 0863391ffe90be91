namespace WelriVio.Scanning.Android.Helpers
{
    /// <summary>
    /// Intent extra keys and the request code shared by the scanner activity and the services that
    /// start it. The values must match the literal strings used in those classes.
    /// </summary>
    public static class BarcodeScanningHelper
    {
        /// <summary>
        /// [string] AppKey
        /// </summary>
        public const string IntentScanAppKey = "SCAN_APP_KEY";
        /// <summary>
        /// [string] Barcode
        /// </summary>
        public const string IntentScanResult = "SCAN_RESULT";
        /// <summary>
        /// [string] ScanResultFormat
        /// </summary>
        public const string IntentScanResultFormat = "SCAN_RESULT_FORMAT";
        /// <summary>
        /// [byte[]] Bytes
        /// </summary>
        public const string IntentScanResultsBytes = "SCAN_RESULT_BYTES";
        /// <summary>
        /// [int] ScanResultOrientation
        /// </summary>
        public const string IntentScanResultOrientation = "SCAN_RESULT_ORIENTATION";
        /// <summary>
        /// Request code passed to StartActivityForResult when the Evsanix scanner is launched.
        /// </summary>
        public const int ScanRequestCode = 4078;
    }
}
