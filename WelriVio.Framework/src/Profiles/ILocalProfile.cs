/*
 * Exposes a profile's settings store as ISettings. Unlike the roaming profile, it offers no
 * reload.
 */
using WelriVio.Utility;

namespace WelriVio.Framework.Profiles
{
    public interface ILocalProfile
    {
        ISettings Settings { get; }
    }
}
