/*
 * Supplies the Windows runtime answers behind the shared platform-service interface: device and
 * app identity, version strings, network and location state, orientation, storage, hashing, and
 * public-key encryption of login data. Initialize is the only way to build an instance, and it
 * installs that instance in PlatformServices.Provider; the constructor also replaces
 * DataSourceHelper.Instance, so one call resets both shared statics. Several members block the
 * calling thread on asynchronous runtime calls and return only when those calls finish. One value,
 * the stored salt, persists across runs in local application settings.
 */
namespace WelriVio.Utility;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.ApplicationModel;
using Windows.Devices.Enumeration;
using Windows.Devices.Geolocation;
using Windows.Graphics.Display;
using Windows.Networking.Connectivity;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Security.ExchangeActiveSyncProvisioning;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.System.Profile;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;

/// <summary>
/// MSDN: Windows Platform
/// </summary>
public class PlatformServicesWin : IPlatformServices
{
    /// <summary>
    /// GetStoredSalt reads and writes the salt under this settings key; changing it makes the next
    /// call generate and store a new salt.
    /// </summary>
    private const string StoredSaltKey = "StoredSalt";
    /// <summary>
    /// GetFreeDiskSpace requests this property and reads the result back under the same key, so
    /// both uses must match.
    /// </summary>
    private const string FreeSpaceProperty = "System.FreeSpace";

    /// <summary>
    /// Each call replaces the current provider with a fresh instance, which also resets
    /// DataSourceHelper.Instance through the constructor.
    /// </summary>
    public static void Initialize()
    {
        PlatformServices.Provider = new PlatformServicesWin();
    }

    private PlatformServicesWin()
    {
        DataSourceHelper.Instance = new AppDataSourceHelper();
    }

    public string GetAuthenticationToken(string systemId, string userName, string password, string publicKey, string certificationString)
    {
        // Imports the Base64 PKCS#1 RSA public key and encrypts the UTF-8 password with RSA-OAEP
        // SHA-1. The result is "systemId^userName^cipher", where cipher is Base64. Invalid Base64
        // in publicKey throws FormatException.
        var asymmetricAlgorithmProvider = AsymmetricKeyAlgorithmProvider.OpenAlgorithm(AsymmetricAlgorithmNames.RsaOaepSha1);
        var publicKeyBinaryData = System.Convert.FromBase64String(publicKey);
        var publicKeyIBuffer = CryptographicBuffer.CreateFromByteArray(publicKeyBinaryData);
        var rsaTransformationKey = asymmetricAlgorithmProvider.ImportPublicKey(publicKeyIBuffer, CryptographicPublicKeyBlobType.Pkcs1RsaPublicKey);
        var passwordIBuffer = CryptographicBuffer.ConvertStringToBinary(password, BinaryStringEncoding.Utf8);
        // OAEP padding is randomized, so the cipher text differs on every call even for the same
        // password.
        var encryptedPasswordIBuffer = CryptographicBuffer.EncodeToBase64String(CryptographicEngine.Encrypt(rsaTransformationKey, passwordIBuffer, null));
        return systemId + "^" + userName + "^" + encryptedPasswordIBuffer;
    }

    public string GetAuthenticationAccessTokenAndKey(string accessToken, string publicKey, string certificationString, out string key)
    {
        // Builds a one-off hybrid envelope. A random 32-byte AES key and a 16-byte IV encrypt the
        // token with AES-CBC and PKCS#7 padding. The key and IV are then sealed with the RSA
        // public key and returned through key, while the token cipher text is the return value.
        var saltIBuffer = CryptographicBuffer.GenerateRandom(Convert.ToUInt32(32));
        var ivIBuffer = CryptographicBuffer.GenerateRandom(Convert.ToUInt32(16));
        var saltBinaryData = saltIBuffer.ToArray();
        var ivBinaryData = ivIBuffer.ToArray();
        var symmetricAlgorithmProvider = SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithmNames.AesCbcPkcs7);
        var saltKey = symmetricAlgorithmProvider.CreateSymmetricKey(saltIBuffer);
        var accessTokenIBuffer = CryptographicBuffer.ConvertStringToBinary(accessToken, BinaryStringEncoding.Utf8);
        var encryptedAccessToken = CryptographicBuffer.EncodeToBase64String(CryptographicEngine.Encrypt(saltKey, accessTokenIBuffer, ivIBuffer));

        var asymmetricAlgorithmProvider = AsymmetricKeyAlgorithmProvider.OpenAlgorithm(AsymmetricAlgorithmNames.RsaOaepSha1);
        var publicKeyBinaryData = System.Convert.FromBase64String(publicKey);
        var publicKeyIBuffer = CryptographicBuffer.CreateFromByteArray(publicKeyBinaryData);
        var rsaTransformationKey = asymmetricAlgorithmProvider.ImportPublicKey(publicKeyIBuffer, CryptographicPublicKeyBlobType.Pkcs1RsaPublicKey);
        // The order is key first, then IV. The receiver must split the decrypted 48 bytes into
        // bytes 0 to 31 for the key and 32 to 47 for the IV.
        var saltKeyIBuffer = CryptographicBuffer.CreateFromByteArray(saltBinaryData.Concat(ivBinaryData).ToArray());
        var encryptedKeyBinaryData = CryptographicEngine.Encrypt(rsaTransformationKey, saltKeyIBuffer, null);
        key = CryptographicBuffer.EncodeToBase64String(encryptedKeyBinaryData);
        return encryptedAccessToken;
    }

    /// <summary>
    /// Returns an ID that is unique for each combination of application + device. 
    /// We don't have a direct equivalent to iOS.IdentifierForVendor, but Microsoft recomends using a hardware token.
    /// <see cref="https://msdn.microsoft.com/en-us/library/windows/apps/windows.system.profile.hardwareidentification.Default.aspx" />
    /// </summary>
    public string ApplicationId
    {
        get
        {
            // The package-specific token differs per app and device. Its SHA-1 digest is 20 bytes,
            // which always encodes to a 28-character Base64 string.
            var hardwareToken = HardwareIdentification.GetPackageSpecificToken(null);
            var hardwareId = hardwareToken.Id;
            var provider = HashAlgorithmProvider.OpenAlgorithm(HashAlgorithmNames.Sha1);
            var buffer = provider.HashData(hardwareId);
            return CryptographicBuffer.EncodeToBase64String(buffer);
        }
    }

    public string PackageVersion
    {
        get
        {
            var version = Package.Current.Id.Version;
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0}.{1}.{2}.{3}",
                version.Major,
                version.Minor,
                version.Build,
                version.Revision);
        }
    }

    public bool IsNetworkAvailable()
    {
        // With no internet connection profile this returns false. Any level other than None counts
        // as available, including local-only and constrained access.
        var connectionProfile = NetworkInformation.GetInternetConnectionProfile();
        return connectionProfile != null && connectionProfile.GetNetworkConnectivityLevel() != NetworkConnectivityLevel.None;
    }

    public OperatingSystem OperatingSystem => OperatingSystem.Windows;

    /// <summary>
    /// Getting Version Information
    /// <see cref="https://msdn.microsoft.com/en-us/library/windows/apps/dn930836.aspx"/>
    /// </summary>
    public string OperatingSystemVersion
    {
        get
        {
            // DeviceFamilyVersion packs four 16-bit fields into one number. For example,
            // 0x000A00004A610000 gives major 10, minor 0 and build 19041. The fourth field, the
            // lowest 16 bits, is dropped.
            var versionNumber = ulong.Parse(AnalyticsInfo.VersionInfo.DeviceFamilyVersion);
            var major = (versionNumber & 0xFFFF000000000000L) >> 48;
            var minor = (versionNumber & 0x0000FFFF00000000L) >> 32;
            var build = (versionNumber & 0x00000000FFFF0000L) >> 16;
            return string.Format("{0}.{1}.{2}", major, minor, build);
        }
    }

    public Orientation Orientation
    {
        get
        {
            // Only a landscape app view maps to Landscape; every other view orientation reports
            // Portrait. This reflects the window's shape, not the device's rotation.
            return ApplicationView.GetForCurrentView().Orientation == ApplicationViewOrientation.Landscape ? Orientation.Landscape : Orientation.Portrait;
        }
    }

    public Orientation PhysicalOrientation
    {
        get
        {
            // Landscape and LandscapeFlipped both map to Landscape. Portrait, PortraitFlipped and
            // any other value map to Portrait.
            return (DisplayInformation.GetForCurrentView().CurrentOrientation == DisplayOrientations.Landscape ||
                    DisplayInformation.GetForCurrentView().CurrentOrientation == DisplayOrientations.LandscapeFlipped)
                ? Orientation.Landscape
                : Orientation.Portrait;
        }
    }

    /// <summary>
    /// Reports Desktop whatever the actual hardware is.
    /// </summary>
    public DeviceType DeviceType => DeviceType.Desktop;

    /// <summary>
    /// A new device-information object is created on every read, and the same happens for Model.
    /// </summary>
    public string Manufacturer => new EasClientDeviceInformation().SystemManufacturer;

    public string Model => new EasClientDeviceInformation().SystemProductName;

    /// <summary>
    /// Blocks until device enumeration finishes, and is true when at least one video capture device
    /// is found.
    /// </summary>
    public bool HasCamera => DeviceInformation.FindAllAsync(DeviceClass.VideoCapture).AsTask().GetAwaiter().GetResult().Count > 0;

    public bool IsGpsEnabledInDevice()
    {
        // Only Disabled and NotAvailable give false. Ready, Initializing, NoData and
        // NotInitialized all count as enabled.
        var status = new Geolocator().LocationStatus;
        return status != PositionStatus.Disabled && status != PositionStatus.NotAvailable;
    }

    public string GetStoredSalt()
    {
        var values = ApplicationData.Current.LocalSettings.Values;
        // A missing key yields null, which fails the string pattern, and so does a value of any
        // other type. Either case generates a 32-byte random salt, which encodes to 44 Base64
        // characters, stores it and returns it. Later calls return the stored value.
        if (!(values[StoredSaltKey] is string salt))
        {
            salt = CryptographicBuffer.EncodeToBase64String(CryptographicBuffer.GenerateRandom(32));
            values[StoredSaltKey] = salt;
        }
        return salt;
    }

    /// <summary>
    /// Free bytes on the drive holding the given folder.
    /// </summary>
    public double GetFreeDiskSpace(string path)
    {
        // Blocks while the path is resolved to a folder and its free-space property is fetched.
        var folder = StorageFolder.GetFolderFromPathAsync(path).AsTask().GetAwaiter().GetResult();
        var properties = folder.Properties.RetrievePropertiesAsync(new[] { FreeSpaceProperty }).AsTask().GetAwaiter().GetResult();
        // The property arrives boxed as ulong, so it must be unboxed as ulong before it widens to
        // double.
        return (ulong)properties[FreeSpaceProperty];
    }

    public string HashPassword(string password)
    {
        // SHA-512 runs over the UTF-16 big-endian bytes of the password, giving 64 bytes that
        // encode to 88 Base64 characters. Changing the encoding or algorithm changes every stored
        // hash.
        var hasher = HashAlgorithmProvider.OpenAlgorithm(HashAlgorithmNames.Sha512).CreateHash();
        var buffer = CryptographicBuffer.ConvertStringToBinary(password, BinaryStringEncoding.Utf16BE);

        hasher.Append(buffer);

        return CryptographicBuffer.EncodeToBase64String(hasher.GetValueAndReset());
    }

    public bool IsReflectionEmitSupported()
    {
        return true;
    }

    /// <summary>
    /// Callers get no proxy or HTTP handler from this provider; GetHttpHandler below also returns
    /// null.
    /// </summary>
    public object GetSystemWebProxy()
    {
        return null;
    }

    public object GetHttpHandler()
    {
        return null;
    }

    public IEnumerable<string> GetAssemblyNames(out Assembly appAssembly)
    {
        appAssembly = null;
        var list = new List<string>();

        // Lists only the files directly in the install folder. If the listing is null, the method
        // returns an empty list and appAssembly stays null.
        var files = Package.Current.InstalledLocation.GetFilesAsync().AsTask().GetAwaiter().GetResult();
        if (files == null)
        {
            return list;
        }

        appAssembly = Application.Current.GetType().GetTypeInfo().Assembly;
        // FileType is compared exactly, so a file ending in ".DLL" is left out.
        var dllFiles = from file in files
                       where file.FileType == ".dll"
                       select file;

        foreach (var file in dllFiles)
        {
            try
            {
                // DisplayName has no extension, so "Foo.dll" adds "Foo".
                list.Add(file.DisplayName);
            }
            catch (Exception)
            {
            }
        }

        return list;
    }

    #region Hash
    private System.Security.Cryptography.HMAC CreateHasher(HashMethod hashMethod, byte[] secretKey)
    {
        // Any HashMethod value other than HmacSha256 or HmacSha512, including undefined values,
        // falls back to HMAC-SHA1.
        return hashMethod switch
        {
            HashMethod.HmacSha256 => new System.Security.Cryptography.HMACSHA256(secretKey),
            HashMethod.HmacSha512 => new System.Security.Cryptography.HMACSHA512(secretKey),
            _ => new System.Security.Cryptography.HMACSHA1(secretKey),
        };
    }

    public byte[] CreateHash(HashMethod hashMethod, byte[] secretKey, byte[] buffer)
    {
        // The HMAC is disposed after one computation. The digest is 32, 64 or 20 bytes depending
        // on the method.
        using (var hashing = this.CreateHasher(hashMethod, secretKey))
        {
            return hashing.ComputeHash(buffer);
        }
    }

    public int NetworkToHostOrder(int network)
    {
        // Converts from big-endian to host order. On a little-endian host the bytes are reversed,
        // so 0x01000000 becomes 1.
        return System.Net.IPAddress.NetworkToHostOrder(network);
    }

    #endregion
}
