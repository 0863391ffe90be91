/*
 * Push and pop operations on a breadcrumb stack, with no arguments.
 */
namespace WelriVio.UI.Navigation
{
    public interface IBreadcrumbManager
    {
        void PushToBreadcrumbStack();

        void PopFromBreadcrumbStack();
    }
}
