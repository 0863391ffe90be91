/*
 * Exposes application identity and version values read through PlatformServices.Provider, plus the
 * version of the assembly that defines Logger.
 */
using System;
using System.Reflection;

namespace WelriVio.Utility
{
   public static class ApplicationInfo
   {
      public static string ApplicationId { get { return PlatformServices.Provider.ApplicationId; } }
      public static string PackageVersion { get { return PlatformServices.Provider.PackageVersion; } }
      /// <summary>
      /// Version simply mirrors PackageVersion.
      /// </summary>
      public static string Version { get { return PackageVersion; } }

      public static Version FrameworkVersion { get { return typeof( Logger ).GetTypeInfo().Assembly.GetName().Version; } }
   }
}
