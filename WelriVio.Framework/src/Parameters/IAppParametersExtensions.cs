/*
 * Extension methods that turn raw strings from an IAppParameters map into typed settings. Each
 * throws ArgumentNullException when the receiver is null. Each reads through Parameters.Get, which
 * returns null for unknown names. Because TryParse fails on null, a missing value ends up at the
 * same fallback as an unparsable one.
 */
using System;

using WelriVio.Services.Sync;
using WelriVio.Utility;
using OperatingSystem = WelriVio.Utility.OperatingSystem;

namespace WelriVio.Framework.Parameters
{
    public static class IAppParametersExtensions
    {
        // This is used as a backup if parameter is not found.
        private const int DefaultDataChunkSize = 100;
        private const string DataChunkSizeParamName = "DATA_CHUNK_SIZE";

        private const string SyncUploadTypeParamName = "SYNC_TYPE_MOBILE";
        private const string SyncUploadTypeMessageGroup = "TRANSACTION_INDEPENDENT";

        private const string GpsTrackingIntervalParamName = "GPS_LOCATION_INTERVAL_MIN";

        private const string EvsanixAppKeyAndroidParamName = "EVSANIX_APP_KEY_ANDROID";
        private const string EvsanixAppKeyiOSParamName = "EVSANIX_APP_KEY_IOS";
        private const string EvsanixAppKeyWinParamName = "EVSANIX_APP_KEY_WINDOWS";

        private const string PictureMaxDimensionParamName = "PICTURE_MAX_DIMENSION";

        private const string PictureMaxBytesParamName = "PICTURE_MAX_BYTES";

        private const string DefaultCompressionRateParamName = "DEFAULT_COMPRESSION_RATE";

        /// <summary>
        /// Returns the parsed integer unchanged, with no range check. For example, "250" gives 250,
        /// "-5" gives -5, and "abc" gives 100.
        /// </summary>
        public static int GetMaxDataChunkSizeKb(this IAppParameters sysParams)
        {
            if (sysParams == null)
            {
                throw new ArgumentNullException("sysParams");
            }

            int chunkSize;
            if (int.TryParse(sysParams.Parameters.Get(DataChunkSizeParamName), out chunkSize))
            {
                return chunkSize;
            }

            return DefaultDataChunkSize;
        }

        [CLSCompliant(false)]
        public static SyncUploadType GetSyncUploadType(this IAppParameters sysParams)
        {
            if (sysParams == null)
            {
                throw new ArgumentNullException("sysParams");
            }

            string syncUploadType = sysParams.Parameters.Get(SyncUploadTypeParamName);
            // This is an exact, case-sensitive comparison. Any other value, including null or
            // lowercase text, gives RowType.
            if (syncUploadType == SyncUploadTypeMessageGroup)
            {
                return SyncUploadType.TransactionIndependent;
            }

            return SyncUploadType.RowType;
        }

        public static TimeSpan? GetGpsTrackingInterval(this IAppParameters sysParams)
        {
            if (sysParams == null)
            {
                throw new ArgumentNullException("sysParams");
            }

            int intervalMinutes;
            // Only positive whole minutes count. "15" gives 15 minutes, while "0", "-1" or a
            // missing value gives null.
            if (int.TryParse(sysParams.Parameters.Get(GpsTrackingIntervalParamName), out intervalMinutes) && intervalMinutes > 0)
            {
                return TimeSpan.FromMinutes(intervalMinutes);
            }

            return null;
        }

        public static string GetEvsanixAppKey(this IAppParameters sysParams)
        {
            if (sysParams == null)
            {
                throw new ArgumentNullException("sysParams");
            }

            string evsanixAppKey = null;
            // The parameter is chosen by the operating system that DeviceInfo reports. Any other
            // system leaves the key null, and a stored value is returned unchecked.
            switch (DeviceInfo.OperatingSystem)
            {
                case OperatingSystem.Android:
                    evsanixAppKey = sysParams.Parameters.Get(EvsanixAppKeyAndroidParamName);
                    break;
                case OperatingSystem.IOS:
                    evsanixAppKey = sysParams.Parameters.Get(EvsanixAppKeyiOSParamName);
                    break;
                case OperatingSystem.WinStore:
                    evsanixAppKey = sysParams.Parameters.Get(EvsanixAppKeyWinParamName);
                    break;
                default:
                    break;
            }

            return evsanixAppKey;
        }

        public static int GetPictureMaxDimension(this IAppParameters sysParams)
        {
            const int defaultPictureMaxDimension = 2000;

            if (sysParams == null)
            {
                throw new ArgumentNullException("sysParams");
            }

            string pictureMaxDimension = sysParams.Parameters.Get(PictureMaxDimensionParamName);
            // A missing value gives 2000, "1600" gives 1600, and unparsable text gives 2000. There
            // is no range check.
            if (pictureMaxDimension == null)
            {
                return defaultPictureMaxDimension;
            }

            int value;
            if (int.TryParse(pictureMaxDimension, out value))
            {
                return value;
            }

            return defaultPictureMaxDimension;
        }

        public static int GetPictureMaxBytes(this IAppParameters sysParams)
        {
            // This default is 1,048,576 bytes. Otherwise the logic matches GetPictureMaxDimension:
            // a missing or unparsable value falls back to it.
            const int defaultPictureMaxBytes = 1024 * 1024;  //1 MegaByte

            if (sysParams == null)
            {
                throw new ArgumentNullException("sysParams");
            }

            string pictureMaxBytes = sysParams.Parameters.Get(PictureMaxBytesParamName);
            if (pictureMaxBytes == null)
            {
                return defaultPictureMaxBytes;
            }

            int value;
            if (int.TryParse(pictureMaxBytes, out value))
            {
                return value;
            }

            return defaultPictureMaxBytes;
        }

        public static float[] GetDefaultCompressionRate(this IAppParameters sysParams)
        {
            // The default is seven rates in descending order.
            float[] defaultCompressionRate = new float[] { 0.9f, 0.8f, 0.75f, 0.6f, 0.45f, 0.3f, 0.15f }; //existing hard coded logic

            if (sysParams == null)
            {
                throw new ArgumentNullException("sysParams");
            }

            string pictureCompressionRate = sysParams.Parameters.Get(DefaultCompressionRateParamName);
            if (pictureCompressionRate == null)
            {
                return defaultCompressionRate;
            }

            float value;
            // Parsing uses the current culture's number format. A parsed value replaces the whole
            // list with one element, so "0.7" gives { 0.7 }.
            if (float.TryParse(pictureCompressionRate, out value))
            {
                return new float[] { value };
            }

            return defaultCompressionRate;
        }
    }
}
