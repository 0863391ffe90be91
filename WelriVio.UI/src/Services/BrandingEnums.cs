/*
 * Branding property kinds (Color, Image, Font_Size) and color schemes, with WELTADOR as zero.
 */
namespace WelriVio.UI.Services
{
    public enum BrandingPropertyType
    {
        Color,
        Image,
        Font_Size,
    }

    public enum ColorScheme
    {
        WELTADOR,
        Light,
        Dark,
        Accessibility,
        Custom,
    }
}
