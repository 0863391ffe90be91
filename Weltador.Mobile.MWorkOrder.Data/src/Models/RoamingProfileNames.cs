/*
 * Constant names for roaming profile settings; GetViewPath prefixes a view name with the Views
 * group, so "Orders" gives "Views/Orders".
 */
namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    public static class RoamingProfileNames
    {
        public const string AppPath = "User/MWO/Windows/";
        public const string ViewsGroupName = "Views";
        public const string IsVisible = "IsVisible";

        public static string GetViewPath(string viewName)
        {
            return ViewsGroupName + "/" + viewName;
        }
    }
}
