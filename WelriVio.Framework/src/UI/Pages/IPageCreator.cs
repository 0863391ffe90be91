/*
 * Creates pages from a navigation parameter or a page classification. Also lists the create and
 * delete page commands.
 */
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Metadata;
using WelriVio.UI.Navigation;

namespace WelriVio.Framework.UI.Pages
{
    public interface IPageCreator
    {
        PageBase CreatePage(NavigationParameter navParam);
        PageBase CreatePage(PageClassification classification);
    }

    public enum PageCommand
    {
        Create,
        Delete
    }
}
