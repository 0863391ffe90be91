/*
 * Declares a settable list of breadcrumb items plus a flag for showing a breadcrumb icon.
 */
using System.Collections.Generic;

namespace WelriVio.UI.Controls
{
    public interface IHasBreadcrumbItem
    {
        bool ShowBreadcrumbIcon { get; set; }
        List<BreadcrumbItem> BreadcrumbItems { get; set; }
    }
}
