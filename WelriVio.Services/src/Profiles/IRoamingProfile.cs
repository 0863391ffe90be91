using WelriVio.Utility;

namespace WelriVio.Services.Profiles
{
    /// <summary>
    /// Provides access to app's roaming profile and settings. The app's data is
    /// specfind in the Uma server and synced between configured devices.
    /// </summary>
    public interface IRoamingProfile
    {
        ISettings Settings { get; }

        /// <summary>
        /// Re-reads the roaming settings so that changes made on other devices show up here.
        /// </summary>
        void ReloadProfile();
    }
}
