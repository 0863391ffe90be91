/*
 * Copies the project's MenuItem onto a platform IMenuItem. Add creates the platform item using the
 * MenuItem's group, id, order and text, then applies SetProperties. SetProperties on its own
 * refreshes an existing item's title, icon and tint, and for an ActionMenuItem it also sets
 * show-as-action, visibility and enabled.
 */
using Android.Content;
using Android.Content.Res;
using Android.Views;
using AndroidX.Core.Content;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Puts the project's menu items into the platform menus.
    /// </summary>
    public static class MenuItemExtensions
    {
        public static IMenuItem Add(this IMenu menu, MenuItem menuItem)
        {
            // The platform item gets MenuItem.Id as its id, so a later ItemId lookup can find the
            // project item again.
            var platformMenuItem = menu.Add(menuItem.GroupId, menuItem.Id, menuItem.Order, menuItem.Text);
            platformMenuItem.SetProperties(menuItem);
            return platformMenuItem;
        }

        public static void SetProperties(this IMenuItem platformMenuItem, MenuItem menuItem)
        {
            platformMenuItem.SetTitle(menuItem.Text);
            if (menuItem.Icon != null)
            {
                // A TintColor of 0 means no tint. SetTint changes the Drawable object that the
                // MenuItem holds.
                if (menuItem.ShouldTint && menuItem.TintColor != 0)
                    menuItem.Icon.SetTint(ColorOf(Android.App.Application.Context, menuItem.TintColor));
                platformMenuItem.SetIcon(menuItem.Icon);
            }
            // Only an ActionMenuItem carries show-as-action, visibility and enabled values.
            if (menuItem is ActionMenuItem action)
            {
                platformMenuItem.SetShowAsAction(action.ShowAsAction);
                platformMenuItem.SetVisible(action.Visible);
                platformMenuItem.SetEnabled(action.Enabled);
            }
        }

        /// <summary>
        /// Tint colors are given as color resource ids or as color values.
        /// </summary>
        private static int ColorOf(Context context, int color)
        {
            try
            {
                // If the int is a color resource id, it resolves to that color. An int that
                // matches no resource throws NotFoundException and is used as a color value
                // unchanged.
                return ContextCompat.GetColor(context, color);
            }
            catch (Resources.NotFoundException)
            {
                return color;
            }
        }
    }
}
