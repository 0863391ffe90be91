/*
 * Exposes a settings store like ILocalProfile, plus a call that reloads the profile.
 */
using WelriVio.Utility;

namespace WelriVio.Framework.Profiles
{
    public interface IRoamingProfile
    {
        ISettings Settings { get; }
        void ReloadProfile();
    }
}
