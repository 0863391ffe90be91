/*
 * Answers color lookups for the screen elements. Colors come from the current branding profile
 * when it sets one for the element, and otherwise from fixed defaults or a granite token.
 */
using System.Collections.Generic;
using WelriVio.Utility;

namespace WelriVio.UI.Services
{
    public class ThemeService : IThemeService
    {
        /// <summary>
        /// Has one entry for each of the 15 BrandElement members, so GetBrandingColor's fallback
        /// finds every defined member.
        /// </summary>
        private static readonly Dictionary<BrandElement, UmaColor> DefaultColors = new Dictionary<BrandElement, UmaColor>
        {
            [BrandElement.Background] = UmaColors.White,
            [BrandElement.BrandColorPrimary] = UmaColors.WeltadorPurple,
            [BrandElement.BrandText] = UmaColors.White,
            [BrandElement.ChannelBackground] = UmaColors.WeltadorPurpleDark,
            [BrandElement.ChannelText] = UmaColors.White,
            [BrandElement.DefaultIconColor] = UmaColors.WeltadorGrayDark,
            [BrandElement.HeaderBackground] = UmaColors.WeltadorPurple,
            [BrandElement.HeaderText] = UmaColors.White,
            [BrandElement.MainFormColor] = UmaColors.White,
            [BrandElement.NavigationBar] = UmaColors.White,
            [BrandElement.Process_Viewer] = UmaColor.FromGraniteToken("granite-color-text"),
            [BrandElement.StatusInformation] = UmaColors.White,
            [BrandElement.Text] = UmaColor.FromGraniteToken("granite-color-text"),
            [BrandElement.ToolbarBackgroundColor] = UmaColors.WeltadorPurple,
            [BrandElement.ToolbarForegroundColor] = UmaColors.White,
        };

        public BrandingProfile CurrentBrandingProfile { get; set; }

        public UmaColor GetBrandingColor(BrandElement element)
        {
            if (CurrentBrandingProfile != null && CurrentBrandingProfile.ElementColorDetails.TryGetValue(element, out var color))
                return color;
            // No profile, or a profile without this element, gives the default color:
            // HeaderBackground becomes UmaColors.WeltadorPurple.
            return DefaultColors[element];
        }

        public UmaColor GetBrandingColorOrGraniteColor(BrandElement element, string graniteToken)
        {
            if (CurrentBrandingProfile != null && CurrentBrandingProfile.ElementColorDetails.TryGetValue(element, out var color))
                return color;
            // Unlike GetBrandingColor, this fallback skips DefaultColors and uses only the
            // caller's token.
            return UmaColor.FromGraniteToken(graniteToken);
        }

        public void ResetProfiles()
        {
            // After this, every lookup falls back to the defaults or the granite token.
            CurrentBrandingProfile = null;
        }
    }
}
