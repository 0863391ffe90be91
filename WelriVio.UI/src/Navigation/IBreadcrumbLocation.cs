/*
 * A view, identified by ViewId, with a settable breadcrumb label and a breadcrumb flag.
 */
namespace WelriVio.UI.Navigation
{
    public interface IBreadcrumbLocation
    {
        string BreadcrumbLabel { get; set; }

        bool IsBreadcrumbLocation { get; set; }

        string ViewId { get; }
    }
}
