namespace WelriVio.UI.Navigation
{
    using System.Threading.Tasks;

    /// <summary>
    /// All navigation methods report success through their bool result.
    /// </summary>
    public interface INavigator
    {
        /// <summary>
        /// Replaces current view with view from specified location and parameter. Also replaces breadcrumb stack with new stack so this becomes the starting point if a user later navigates back to root.
        /// </summary>
        Task<bool> NavigateToRootAsync(NavigationLocation location, string parameter, NavigationMode navigationMode = NavigationMode.Forward);

        Task<bool> NavigateFromRootAsync(NavigationLocation location, string parameter, NavigationMode navigationMode = NavigationMode.Forward);

        Task<bool> NavigateToAsync(NavigationLocation location, string parameter, NavigationMode navigationMode = NavigationMode.Forward);

        Task<bool> NavigateBackToRootAsync();

        /// <summary>
        /// Detect whether we can navigate backwards. This is useful when deciding whether or not to show a back button or similar.
        /// </summary>
        bool CanNavigateBack();

        /// <summary>
        /// Navigates back one screen, along the current branch of navigation.
        /// Available steps can be limited by the breadcrumb stack, which is updated by calling PushToBreadcrumbStack()
        /// and PopFromBreadcrumbStack().
        /// </summary>
        Task<bool> NavigateBackAsync();

        /// <summary>
        /// Navigate back to a page in the navigation stack. This is typically used to remove pages between.
        /// E.g. path is A - B - C, navigating back to A will remove screens B and C.
        /// </summary>
        Task<bool> NavigateBackToPageAsync(string pageName, NavigationMode navigationMode);

        Task<bool> NavigateToUrlAsync(string url);
    }

    /// <summary>
    /// The navigation kind passed to views.
    /// </summary>
    public enum NavigationMode
    {
        New = 0,
        BackRetainFullscreen,
        Back,
        Forward,
        Refresh,
        Push,
        PushModal,
        Popup,
    }
}
