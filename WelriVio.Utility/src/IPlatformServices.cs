/*
 * Gathers platform-specific operations behind one interface: authentication tokens, hashing,
 * byte-order conversion, network and GPS checks, device facts such as operating system, model,
 * orientation and type, proxy lookup, assembly discovery and free disk space.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WelriVio.Utility
{
    public interface IPlatformServices
    {
        string GetAuthenticationToken(string systemId, string userName, string password, string publicKey, string certificationString);
        /// <summary>
        /// Returns the token and hands back a second value through the out parameter key.
        /// </summary>
        string GetAuthenticationAccessTokenAndKey(string accessToken, string publicKey, string certificationString, out string key);
        byte[] CreateHash(HashMethod hashMethod, byte[] secretKey, byte[] buffer);
        int NetworkToHostOrder(int network);

        string HashPassword(string password);

        string ApplicationId { get; }
        string PackageVersion { get; }

        bool IsNetworkAvailable();
        bool IsReflectionEmitSupported();

        /// <summary>
        /// Inside this namespace the name resolves to the WelriVio.Utility enum, not to
        /// System.OperatingSystem from the using directive.
        /// </summary>
        OperatingSystem OperatingSystem { get; }

        string OperatingSystemVersion { get; }

        string Manufacturer { get; }

        string Model { get; }

        bool HasCamera { get; }

        Orientation Orientation { get; }
        Orientation PhysicalOrientation { get; }
        DeviceType DeviceType { get; }

        object GetSystemWebProxy();
        IEnumerable<string> GetAssemblyNames(out Assembly appAssembly);
        string GetStoredSalt();
        bool IsGpsEnabledInDevice();

        double GetFreeDiskSpace(string path);
    }
}
