using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Tests.Bottom
{
    /// <summary>
    /// The device details ClientInfo reads and the password hash the database controller stores.
    /// </summary>
    internal sealed class TestPlatform : IPlatformServices
    {
        public static void Ensure()
        {
            try { _ = PlatformServices.Provider; }
            catch (InvalidOperationException) { PlatformServices.Provider = new TestPlatform(); }
        }

        public string GetAuthenticationToken(string systemId, string userName, string password, string publicKey, string certificationString) => throw new NotSupportedException();
        public string GetAuthenticationAccessTokenAndKey(string accessToken, string publicKey, string certificationString, out string key) => throw new NotSupportedException();
        public byte[] CreateHash(HashMethod hashMethod, byte[] secretKey, byte[] buffer) => throw new NotSupportedException();
        public int NetworkToHostOrder(int network) => throw new NotSupportedException();
        public string HashPassword(string password) => Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(password)));
        public string ApplicationId => "tests";
        public string PackageVersion => "1.0";
        public bool IsNetworkAvailable() => true;
        public bool IsReflectionEmitSupported() => true;
        public WelriVio.Utility.OperatingSystem OperatingSystem => WelriVio.Utility.OperatingSystem.Android;
        public string OperatingSystemVersion => "1";
        public string Manufacturer => "tests";
        public string Model => "tests";
        public bool HasCamera => false;
        public Orientation Orientation => default;
        public Orientation PhysicalOrientation => default;
        public DeviceType DeviceType => default;
        public object GetSystemWebProxy() => null;
        public IEnumerable<string> GetAssemblyNames(out Assembly appAssembly) { appAssembly = null; return Array.Empty<string>(); }
        public string GetStoredSalt() => string.Empty;
        public bool IsGpsEnabledInDevice() => false;
        public double GetFreeDiskSpace(string path) => 0;
    }
}
