using WelriVio.Database;
using WelriVio.Utility;

namespace WelriVio.Services.Profiles
{
    /// <summary>
    /// Extensions for the <see cref="IRoamingProfile"/>.
    /// </summary>
    public static class RoamingProfileExtensions
    {
        /// <summary>
        /// Gets the settings for the profile for the specified path.
        /// </summary>
        public static ISettings GetSettings(this IRoamingProfile roamingProfile, params string[] sections)
        {
            // Each section descends one level, so GetSettings("a", "b") resolves group "a/b". With
            // no sections, the root group is returned unchanged.
            var currentSettingsGroup = roamingProfile.Settings;
            if (currentSettingsGroup != null && sections != null)
            {
                foreach (var section in sections)
                    currentSettingsGroup = currentSettingsGroup.GetSubGroup(section);
            }
            return currentSettingsGroup;
        }
    }
}
