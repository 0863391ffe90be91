/*
 * Gives a static, read-only view of device details. Each property forwards to
 * PlatformServices.Provider on every read, so nothing is cached and the values follow the current
 * provider.
 */
namespace WelriVio.Utility
{
   public static class DeviceInfo
   {
      public static OperatingSystem OperatingSystem { get { return PlatformServices.Provider.OperatingSystem; } }
      public static string OperatingSystemVersion { get { return PlatformServices.Provider.OperatingSystemVersion; } }
      public static Orientation Orientation { get { return PlatformServices.Provider.Orientation; } }
      /// <summary>
      /// Comes from a separate provider member than Orientation, so the two can differ.
      /// </summary>
      public static Orientation PhysicalOrientation { get { return PlatformServices.Provider.PhysicalOrientation; } }
      public static DeviceType Type { get { return PlatformServices.Provider.DeviceType; } }
      public static string Model { get { return PlatformServices.Provider.Model; } }
      public static string Manufacturer { get { return PlatformServices.Provider.Manufacturer; } }
      /// <summary>
      /// Calls a provider method, so each read queries again.
      /// </summary>
      public static bool LocationEnabled { get { return PlatformServices.Provider.IsGpsEnabledInDevice(); } }
   }
}
