/*
 * A screenshot mode switch with a settable title.
 */
namespace WelriVio.UI.Helpers
{
    public interface IScreenshotMode
    {
        bool IsEnabled { get; set; }

        string Title { get; set; }
    }
}
