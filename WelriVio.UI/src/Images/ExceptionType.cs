/*
 * Two exception kinds: ColorFromHex (zero) and StrokeWidthConversion.
 */
namespace WelriVio.UI.Images
{
    public enum ExceptionType
    {
        ColorFromHex = 0,
        StrokeWidthConversion,
    }
}
