namespace WelriVio.Utility
{
    /// <summary>
    /// Whether the device was found rooted, and whether that was reported to the server.
    /// </summary>
    public static class RootDetectionUtil
    {
        public static ISettings RootSettings => AppDataSettings.Current;

        public enum RootStatus
        {
            Rooted,
            Logged,
        }
    }
}
