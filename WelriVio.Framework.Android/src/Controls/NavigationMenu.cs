/*
 * Builds a drawer menu in a StickyHeaderNavigationView. OnCreateMenu creates and fills the header,
 * asks subclasses for items through PrepareMenu, tints each item's icon with the theme's default
 * icon color and adds it to the view's menu. The item list is kept so OnClick can map a platform
 * item back to its MenuItem by Id and run its OnSelected callback. OnCreateMenu must therefore run
 * before clicks are handled.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Navigation;
using WelriVio.UI.Controls;
using WelriVio.UI.Images;
using WelriVio.UI.Services;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Controls;

public class NavigationMenu : INavigationMenu
{
    private static readonly int DefaultHeaderLayout = Resource.Layout.nav_drawer_header;

    public virtual int HeaderLayout { get; set; } = DefaultHeaderLayout;

    protected virtual UmaImage? AppIcon { get; }

    protected IReadOnlyList<MenuItem> MenuItems { get; private set; }

    public void OnCreateMenu(StickyHeaderNavigationView navigationView)
    {
        Resolver.TryResolve(out IThemeService themeServce);

        CreateHeader(navigationView);
        PrepareHeaderData(navigationView);

        List<MenuItem> menuItems = new List<MenuItem>();
        PrepareMenu(menuItems);

        // The color is read once and shared by every item. API 29 and later use a
        // BlendModeColorFilter and older versions the PorterDuff overload, both in SrcIn mode so
        // the color takes the icon's shape.
        var menuListIconColor = themeServce.GetBrandingColor(BrandElement.DefaultIconColor).ToUIColor();

        menuItems.ForEach(item =>
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
            {
                item.Icon!.SetColorFilter(new BlendModeColorFilter(menuListIconColor, BlendMode.SrcIn));
            }
            else
            {
                item.Icon!.SetColorFilter(menuListIconColor, PorterDuff.Mode.SrcIn);
            }

            item.TintColor = (int)menuListIconColor;
            item.ShouldTint = true;
            item.IsNavigatorText = true;
            navigationView.Menu!.Add(item);
        });

        MenuItems = menuItems;
    }

    /// <summary>
    /// When the view has more than one child, the child at index 1 is removed before the header
    /// layout is created; the menu is then sized against the first child.
    /// </summary>
    protected void CreateHeader(StickyHeaderNavigationView navigationView)
    {
        if (navigationView.ChildCount > 1)
        {
            navigationView.RemoveViewAt(1);
        }

        navigationView.CreateHeader(HeaderLayout);
        navigationView.SizeMenu(navigationView.GetChildAt(0));
    }

    /// <summary>
    /// Returns true only when an item with this Id exists and has a callback; otherwise it returns
    /// false and the click is left to the caller.
    /// </summary>
    public virtual bool OnClick(IMenuItem platformMenuItem)
    {
        MenuItem menuItem = MenuItemResolver(platformMenuItem);

        if (menuItem is not null && menuItem.OnSelected is not null)
        {
            menuItem.OnSelected(menuItem, platformMenuItem);
            return true;
        }

        return false;
    }

    protected virtual MenuItem MenuItemResolver(IMenuItem platformMenuItem)
    {
        return MenuItems.FirstOrDefault(item => item.Id == platformMenuItem.ItemId);
    }

    /// <summary>
    /// Fills the app name and version from the package manager. The icon is set only when a
    /// subclass supplies AppIcon; otherwise the layout's image stays.
    /// </summary>
    protected virtual void PrepareHeaderData(View headerView)
    {
        PackageInfo info = headerView.Context.PackageManager.GetPackageInfo(headerView.Context.PackageName, 0);

        headerView.FindViewById<TextView>(Resource.Id.header_app_name).Text = headerView.Context.ApplicationInfo.LoadLabel(headerView.Context.PackageManager);
        headerView.FindViewById<TextView>(Resource.Id.header_app_version).Text = info.VersionName;

        var imageView = headerView.FindViewById<UmaImageView>(Resource.Id.header_icon);

        if (AppIcon is not null)
        {
            imageView.Image = AppIcon;
        }
    }

    protected virtual void PrepareMenu(List<MenuItem> menuItems)
    {
    }
}
