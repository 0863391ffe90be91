using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// The colours derived from MarkdownData.Color: a light tint of it behind the text, and the
    /// colour itself for the text.
    /// </summary>
    public partial class MarkdownData
    {
        public UmaColor? BackgroundColor => Color?.Tint(UmaColors.White, 0.8);

        public UmaColor? TextColor => Color;
    }
}
