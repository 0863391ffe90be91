/*
 * Supplies the platform services and the data folder that the client and app code read when the
 * tests run on the test machine. TestPlatform answers device questions with fixed values, builds
 * the authentication token by RSA-encrypting the password, and hashes with SHA-256.
 * FolderDataSource maps each path into a new folder under the temp directory. Both Ensure methods
 * install an instance only when reading the current one throws InvalidOperationException, so the
 * first one set in the process stays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Services;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Tests.Bottom
{
    /// <summary>
    /// The phone's part for the tests: device details, the password token the server decrypts,
    /// the password hash the database controller stores.
    /// </summary>
    internal sealed class TestPlatform : IPlatformServices
    {
        public static void Ensure()
        {
            // Reading Provider throws InvalidOperationException while none is set; only then is a
            // TestPlatform installed, so an existing provider is kept.
            try { _ = PlatformServices.Provider; }
            catch (InvalidOperationException) { PlatformServices.Provider = new TestPlatform(); }
        }

        public string GetAuthenticationToken(string systemId, string userName, string password, string publicKey, string certificationString)
        {
            using (var rsa = RSA.Create())
            {
                // The base64 key is read as a PKCS#1 RSAPublicKey; the UTF-8 password is encrypted
                // with OAEP over SHA-1 and returned as system^user^base64 ciphertext.
                rsa.ImportRSAPublicKey(Convert.FromBase64String(publicKey), out _);
                var encrypted = rsa.Encrypt(Encoding.UTF8.GetBytes(password), RSAEncryptionPadding.OaepSHA1);
                return systemId + "^" + userName + "^" + Convert.ToBase64String(encrypted);
            }
        }

        public string GetAuthenticationAccessTokenAndKey(string accessToken, string publicKey, string certificationString, out string key) => throw new NotSupportedException();
        /// <summary>
        /// hashMethod is not read: the result is an HMAC-SHA256 of the buffer under the secret key.
        /// </summary>
        public byte[] CreateHash(HashMethod hashMethod, byte[] secretKey, byte[] buffer) => new HMACSHA256(secretKey).ComputeHash(buffer);
        public int NetworkToHostOrder(int network) => System.Net.IPAddress.NetworkToHostOrder(network);
        /// <summary>
        /// Base64 of the SHA-256 of the UTF-8 password.
        /// </summary>
        public string HashPassword(string password) => Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(password)));
        public string ApplicationId => "tests";
        public string PackageVersion => "4.10";
        public bool IsNetworkAvailable() => true;
        public bool IsReflectionEmitSupported() => true;
        public WelriVio.Utility.OperatingSystem OperatingSystem => WelriVio.Utility.OperatingSystem.Android;
        public string OperatingSystemVersion => "13";
        public string Manufacturer => "tests";
        public string Model => "tests";
        public bool HasCamera => false;
        public Orientation Orientation => default;
        public Orientation PhysicalOrientation => default;
        public DeviceType DeviceType => default;
        public object GetSystemWebProxy() => null;
        /// <summary>
        /// Names no extra assemblies and gives the assembly holding MWOApplicationBase as the app's
        /// assembly.
        /// </summary>
        public IEnumerable<string> GetAssemblyNames(out Assembly appAssembly) { appAssembly = typeof(MWOApplicationBase).Assembly; return Array.Empty<string>(); }
        public string GetStoredSalt() => string.Empty;
        public bool IsGpsEnabledInDevice() => false;
        public double GetFreeDiskSpace(string path) => 1e9;
    }

    /// <summary>
    /// The app's data folder: a temporary folder of the test run.
    /// </summary>
    internal sealed class FolderDataSource : IDataSourceHelper
    {
        private readonly string _root;

        public FolderDataSource(string prefix)
        {
            // A prefix plus a new GUID gives each instance a folder of its own.
            _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>A data folder of its own, unless another test area set one first (it can be set once per process).</summary>
        public static void Ensure()
        {
            try { _ = DataSourceHelper.Instance; }
            catch (InvalidOperationException)
            {
                // The inner catch covers a setter that refuses a second value, and leaves the
                // value already set.
                try { DataSourceHelper.Instance = new FolderDataSource("mwo-tests-"); }
                catch (InvalidOperationException) { }
            }
        }

        public string GetTemporyDir() => _root;
        public bool FileExists(string value) => File.Exists(GetPath(value));
        public Task DeleteFileAsync(string value) { File.Delete(GetPath(value)); return Task.CompletedTask; }
        public string Normalise(string value) => value;
        /// <summary>
        /// Every path the app passes is taken relative to this instance's folder.
        /// </summary>
        public string GetPath(string value) => Path.Combine(_root, value);
    }
}
