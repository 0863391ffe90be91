/*
 * Two outcomes that tell whether a back navigation was already handled or still needs handling.
 */
namespace WelriVio.UI.Helpers
{
    public enum NavigationBackResult
    {
        AlreadyHandled,
        StillNeedsHandling
    }
}
