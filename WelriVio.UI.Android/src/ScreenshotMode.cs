/*
 * Implements the screenshot-mode helper interface with a settable on/off flag and a title.
 */
namespace WelriVio.UI
{
    public class ScreenshotMode : WelriVio.UI.Helpers.IScreenshotMode
    {
        public bool IsEnabled { get; set; }
        public string Title { get; set; }
    }
}
