/*
 * A page location identified by a page name and a view id.
 */
namespace WelriVio.UI.Navigation
{
    public interface IPageLocation
    {
        string PageName { get; }

        string ViewId { get; }
    }
}
