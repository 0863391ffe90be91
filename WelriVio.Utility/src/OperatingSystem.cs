/*
 * Identifies the platform; IOS, WinStore and WindowsPhone are aliases of iOS and Windows.
 */
namespace WelriVio.Utility
{
    public enum OperatingSystem
    {
        iOS,
        Windows,
        Android,
        MobileWeb,

        IOS = iOS,
        WinStore = Windows,
        WindowsPhone = Windows,
    }
}
