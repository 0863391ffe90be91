using WelriVio.Utility;

namespace WelriVio.Services.Profiles
{
    /// <summary>
    /// Provides access to device local profile and settings. Device local profile 
    /// and settings are stored in app's private storage
    /// </summary>
    public interface ILocalProfile
    {
        /// <summary>
        /// Settings kept only on this device.
        /// </summary>
        ISettings Settings { get; }
    }
}
