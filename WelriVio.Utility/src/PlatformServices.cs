using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelriVio.Utility
{
    /// <summary>
    /// The platform's services, set once by the app at start, with shortcuts to the members the
    /// portable code calls.
    /// </summary>
    public static class PlatformServices
    {
        private static IPlatformServices _provider;

        public static IPlatformServices Provider
        {
            get
            {
                if (_provider == null)
                {
                    throw new InvalidOperationException(Properties.Resources.PlatformServicesNotSet);
                }
                return _provider;
            }
            set { _provider = value; }
        }

        public static IBarcodeService BarcodeService { get; set; }

        public static IOpenIdAuthenticator OpenIdAuthenticator { get; set; }

        public static bool IsNetworkAvailable()
        {
            return Provider.IsNetworkAvailable();
        }

        public static string HashPassword(string password)
        {
            return Provider.HashPassword(password);
        }

        public static byte[] CreateHash(HashMethod hashMethod, byte[] secretKey, byte[] buffer)
        {
            return Provider.CreateHash(hashMethod, secretKey, buffer);
        }

        public static int NetworkToHostOrder(int network)
        {
            return Provider.NetworkToHostOrder(network);
        }

        /// <summary>
        /// The app assembly first, then every named assembly that loads; names that fail to load
        /// are skipped.
        /// </summary>
        public static Assembly[] GetAppAssemblies()
        {
            var names = Provider.GetAssemblyNames(out Assembly appAssembly);
            var assemblies = new List<Assembly>();
            if (appAssembly != null)
            {
                assemblies.Add(appAssembly);
            }
            foreach (var name in names ?? Enumerable.Empty<string>())
            {
                try
                {
                    var assembly = Assembly.Load(new AssemblyName(name));
                    if (!assemblies.Contains(assembly))
                    {
                        assemblies.Add(assembly);
                    }
                }
                catch (Exception)
                {
                    // Not a loadable assembly (a native library, for example).
                }
            }
            return assemblies.ToArray();
        }
    }
}
