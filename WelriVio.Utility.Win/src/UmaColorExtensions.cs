namespace WelriVio.Utility;
using System;
using Windows.UI;
using Windows.UI.Xaml.Media;

/// <summary>
/// Defines extension methods for UmaColor
/// </summary>
public static class UmaColorExtensions
{
    /// <summary>
    /// Converts from <see cref="UmaColor"/> to <see cref="Color"/>
    /// </summary>
    /// <param name="color"> color to convert</param>
    /// <returns>converted color</returns>
    public static Color ToColor(this UmaColor color)
    {
        // Copies all four channels unchanged, alpha first, so the conversion round-trips exactly.
        return Color.FromArgb(color.A, color.R, color.G, color.B);
    }

    /// <summary>
    /// Converts from <see cref="Color"/> to <see cref="UmaColor"/>
    /// </summary>
    /// <param name="color"> color to convert</param>
    /// <returns>converted color</returns>
    public static UmaColor ToUmaColor(this Color color)
    {
        return UmaColor.FromArgb(color.A, color.R, color.G, color.B);
    }

    /// <summary>
    /// Gets the foreground color based on the given color
    /// </summary>
    /// <param name="color">the given color</param>
    /// <returns>the corresponding foreground color</returns>
    public static Color ToForegroundColor(this Color color)
    {
        // Converts through UmaColor so Windows colours use the same foreground rule as the shared
        // colour type.
        return color.ToUmaColor().ToForegroundColor().ToColor();
    }

    /// <summary>
    /// Converts from <see cref="UmaColor"/> to <see cref="SolidColorBrush"/>
    /// </summary>
    /// <param name="color"> color to convert</param>
    /// <returns>converted brush</returns>
    [CLSCompliant(false)]
    public static SolidColorBrush ToSolidColorBrush(this UmaColor color)
    {
        // Each call builds a new brush; instances are not cached or shared.
        return new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
    }
}
