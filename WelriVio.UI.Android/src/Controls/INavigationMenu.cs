using Android.Content;
using Android.Views;

namespace WelriVio.UI.Controls
{
    /// <summary>An interface that allows menu's to be created on Android.</summary>
    /// <remarks>
    /// <para>
    /// A generic interface that allows menu's to be created in a way consistent
    /// with other UMA platforms.
    /// </para>
    /// </remarks>
    public interface INavigationMenu
    {
        /// <summary>Invoked to create the menu via the StickyHeaderNavigationView</summary>
        /// <remarks>
        /// Invoked to create the menu via the StickyHeaderNavigationView.
        /// </remarks>
        /// <param name="navigationView">The StickyHeaderNavigationView to use.</param>
        void OnCreateMenu(StickyHeaderNavigationView navigationView);

        /// <summary>Invoked when a menu item is clicked.</summary>
        /// <remarks>
        /// Invoked when a menu item is clicked.
        /// </remarks>
        /// <param name="platformMenuItem">
        /// The PlatformMenuItem that was clicked.
        /// </param>
        /// <returns>Return true if the menu item click was handled.</returns>
        bool OnClick(IMenuItem platformMenuItem);

    }
}
