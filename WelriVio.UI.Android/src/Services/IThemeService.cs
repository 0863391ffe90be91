using WelriVio.Utility;

namespace WelriVio.UI.Services
{
    /// <summary>
    /// The colors of the current branding.
    /// </summary>
    public interface IThemeService
    {
        /// <summary>
        /// Null when no branding is applied.
        /// </summary>
        BrandingProfile CurrentBrandingProfile { get; set; }

        UmaColor GetBrandingColor(BrandElement element);

        /// <summary>
        /// The branding color, or the granite token's color when the branding sets none.
        /// </summary>
        UmaColor GetBrandingColorOrGraniteColor(BrandElement element, string graniteToken);

        /// <summary>
        /// Drops the branding, back to the default colors.
        /// </summary>
        void ResetProfiles();
    }
}
