/*
 * Exposes a related pages list to whatever implements it.
 */
using WelriVio.Framework.UI.Navigation;

namespace WelriVio.Framework.UI.RelatedPages
{
    public interface IRelatedPagesList
    {
        RelatedPagesList RelatedPages { get; }
    }
}
