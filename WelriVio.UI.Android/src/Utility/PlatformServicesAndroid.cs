/*
 * Gives the portable code its Android platform services: the RSA and AES wrapping used for
 * sign-in, the hashes and HMACs, and device facts read from Build, PackageManager and system
 * services. Initialize installs one instance as PlatformServices.Provider. Its constructor makes
 * sure a data source helper is registered, and GetStoredSalt keeps a salt in AppDataSettings so it
 * stays the same across runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Locations;
using Android.Net;
using Android.OS;

namespace WelriVio.Utility
{
    /// <summary>
    /// The Android device's details and the crypto the portable code asks of the platform.
    /// </summary>
    public class PlatformServicesAndroid : IPlatformServices
    {
        /// <summary>
        /// The root settings key the random salt is stored under.
        /// </summary>
        private const string StoredSaltKey = "StoredSalt";

        public static void Initialize()
        {
            PlatformServices.Provider = new PlatformServicesAndroid();
        }

        private PlatformServicesAndroid()
        {
            // The data source helper can be registered once per process; one already there is kept.
            try
            {
                // When reading the instance throws InvalidOperationException, no helper is
                // registered yet, so one is registered.
                _ = DataSourceHelper.Instance;
            }
            catch (InvalidOperationException)
            {
                DataSourceHelper.Instance = new AppDataSourceHelper();
            }
        }

        private static Context Context => Application.Context;

        /// <summary>
        /// systemId^user^base64(RSA-OAEP-SHA1(password)) with the server's PKCS#1 public key.
        /// </summary>
        public string GetAuthenticationToken(string systemId, string userName, string password, string publicKey, string certificationString)
        {
            using (var rsa = RSA.Create())
            {
                // publicKey is base64 of a PKCS#1 RSAPublicKey structure.
                rsa.ImportRSAPublicKey(Convert.FromBase64String(publicKey), out _);
                var encryptedPassword = Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(password), RSAEncryptionPadding.OaepSHA1));
                // The user name is inserted as given, so a '^' in it is not escaped.
                return systemId + "^" + userName + "^" + encryptedPassword;
            }
        }

        /// <summary>
        /// The token encrypted with a new AES-256-CBC key; the key followed by the IV goes back
        /// RSA-encrypted in key.
        /// </summary>
        public string GetAuthenticationAccessTokenAndKey(string accessToken, string publicKey, string certificationString, out string key)
        {
            using (var aes = Aes.Create())
            using (var rsa = RSA.Create())
            {
                aes.KeySize = 256;
                // 256 bits gives a 32-byte key; the IV is one 16-byte AES block.
                aes.GenerateKey();
                aes.GenerateIV();
                var encryptedAccessToken = aes.EncryptCbc(Encoding.UTF8.GetBytes(accessToken), aes.IV, PaddingMode.PKCS7);
                rsa.ImportRSAPublicKey(Convert.FromBase64String(publicKey), out _);
                // The RSA plaintext is 48 bytes: the first 32 are the key and the last 16 are the
                // IV, which the receiver splits apart to decrypt the token.
                key = Convert.ToBase64String(rsa.Encrypt(aes.Key.Concat(aes.IV).ToArray(), RSAEncryptionPadding.OaepSHA1));
                return Convert.ToBase64String(encryptedAccessToken);
            }
        }

        /// <summary>
        /// Unique for this app on this device.
        /// </summary>
        public string ApplicationId
        {
            get
            {
                var androidId = global::Android.Provider.Settings.Secure.GetString(Context.ContentResolver, global::Android.Provider.Settings.Secure.AndroidId);
                // SHA-1 gives 20 bytes, which base64 turns into a 28-character id; it changes when
                // the Android ID or the package name changes.
                using (var sha1 = SHA1.Create())
                    return Convert.ToBase64String(sha1.ComputeHash(Encoding.UTF8.GetBytes(Context.PackageName + androidId)));
            }
        }

        public string PackageVersion => Context.PackageManager.GetPackageInfo(Context.PackageName, 0).VersionName;

        public bool IsNetworkAvailable()
        {
            var connectivity = (ConnectivityManager)Context.GetSystemService(Context.ConnectivityService);
            // False when the service or the active network is missing.
            return connectivity?.ActiveNetworkInfo?.IsConnected == true;
        }

        public bool IsReflectionEmitSupported() => true;

        public OperatingSystem OperatingSystem => OperatingSystem.Android;

        public string OperatingSystemVersion => Build.VERSION.Release;

        public string Manufacturer => Build.Manufacturer;

        public string Model => Build.Model;

        public bool HasCamera => Context.PackageManager.HasSystemFeature(PackageManager.FeatureCamera);

        /// <summary>
        /// Every orientation other than landscape, undefined included, counts as portrait.
        /// </summary>
        public Orientation Orientation => Context.Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape ? Orientation.Landscape : Orientation.Portrait;

        public Orientation PhysicalOrientation => Orientation;

        /// <summary>
        /// A tablet has a smallest screen width of 600dp or more.
        /// </summary>
        public DeviceType DeviceType => Context.Resources.Configuration.SmallestScreenWidthDp >= 600 ? DeviceType.Tablet : DeviceType.Phone;

        public object GetSystemWebProxy() => null;

        /// <summary>
        /// The app's assembly and the assemblies beside it.
        /// </summary>
        public IEnumerable<string> GetAssemblyNames(out Assembly appAssembly)
        {
            appAssembly = Context.GetType().Assembly;
            var folder = Path.GetDirectoryName(appAssembly.Location);
            // Returns the file names without ".dll" of every DLL in the app assembly's folder; an
            // empty location gives none.
            return string.IsNullOrEmpty(folder) ? Enumerable.Empty<string>() : Directory.GetFiles(folder, "*.dll").Select(Path.GetFileNameWithoutExtension).ToList();
        }

        public string GetStoredSalt()
        {
            var settings = AppDataSettings.Current;
            var salt = settings.Get(StoredSaltKey);
            if (salt == null)
            {
                // 32 random bytes give a 44-character base64 salt; once stored, it is what every
                // later call returns.
                salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
                settings.Set(StoredSaltKey, salt);
            }
            return salt;
        }

        public bool IsGpsEnabledInDevice()
        {
            var locationManager = (LocationManager)Context.GetSystemService(Context.LocationService);
            return locationManager?.IsProviderEnabled(LocationManager.GpsProvider) == true;
        }

        /// <summary>
        /// Free bytes on the storage holding the path.
        /// </summary>
        public double GetFreeDiskSpace(string path)
        {
            // AvailableBytes is a long and is returned as a double.
            return new StatFs(path).AvailableBytes;
        }

        /// <summary>
        /// SHA-512 of the password's UTF-16 big-endian bytes, as the other platforms hash it.
        /// </summary>
        public string HashPassword(string password)
        {
            using (var sha512 = SHA512.Create())
                return Convert.ToBase64String(sha512.ComputeHash(Encoding.BigEndianUnicode.GetBytes(password)));
        }

        public byte[] CreateHash(HashMethod hashMethod, byte[] secretKey, byte[] buffer)
        {
            HMAC hasher;
            switch (hashMethod)
            {
                case HashMethod.HmacSha256:
                    hasher = new HMACSHA256(secretKey);
                    break;
                case HashMethod.HmacSha512:
                    hasher = new HMACSHA512(secretKey);
                    break;
                default:
                    // Any other method, HMAC-SHA1 included, uses HMAC-SHA1.
                    hasher = new HMACSHA1(secretKey);
                    break;
            }
            // The using block disposes whichever HMAC was chosen once the hash is computed.
            using (hasher)
                return hasher.ComputeHash(buffer);
        }

        /// <summary>
        /// On a little-endian CPU this reverses the bytes: 0x01020304 becomes 0x04030201.
        /// </summary>
        public int NetworkToHostOrder(int network) => System.Net.IPAddress.NetworkToHostOrder(network);
    }
}
