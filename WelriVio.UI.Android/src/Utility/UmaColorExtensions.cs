/*
 * Converts colors in both directions between UmaColor and Android's Color by passing alpha, red,
 * green and blue across.
 */
using Android.Graphics;

namespace WelriVio.Utility
{
    /// <summary>
    /// Conversions between UmaColor and the Android color.
    /// </summary>
    public static class UmaColorExtensions
    {
        public static Color ToUIColor(this UmaColor color)
        {
            // Color.Argb takes alpha first, so the channels go in A, R, G, B order.
            return Color.Argb(color.A, color.R, color.G, color.B);
        }

        public static UmaColor ToUmaColor(this Color color)
        {
            return UmaColor.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
