namespace WelriVio.UI.Navigation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Windows.UI.Xaml.Navigation;

    /// <summary>
    /// Interface for classes that are aware of Navigation calls
    /// </summary>
    public interface INavigationAware
    {
        /// <summary>
        /// The state dictionary carries page state between these calls.
        /// </summary>
        void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state);
        void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state);
    }

    /// <summary>
    /// Interface for classes that provide the ability to navigate between pages. 
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// Navigate to a given page optionally with a parameter being passed.
        /// </summary>
        /// <param name="pageType">Page type to navigate to</param>
        /// <param name="navParam">Navigation parameter</param>
        /// <returns>True if navigation should proceed or false if it was 
        /// cancelled by the user</returns>
        bool Navigate(Type pageType, object navParam = null);

        /// <summary>
        /// Navigate back to the application root page.
        /// </summary>
        /// <returns>True if navigation should proceed or false if it was 
        /// cancelled by the user</returns>
        bool NavigateToRoot();


        /// <summary>
        /// Navigate back to the application root page and then navigate to
        /// the given page.
        /// </summary>
        /// <param name="pageType">Page type to navigate to.</param>
        /// <param name="navParam">Navigation parameter</param>
        /// <returns>True if navigation should proceed or false if it was 
        /// cancelled by the user</returns>
        bool NavigateToRoot(Type pageType, object navParam = null);

        /// <summary>
        /// Navigate to an earlier page in the navigation stack. 
        /// Otherwise, will navigate to the application root first.
        /// </summary>
        /// <param name="pageType">Page type to navigate to</param>
        /// <returns>True if navigation should proceed or false if it was 
        /// cancelled by the user</returns>
        bool NavigateBackTo(Type pageType);

        /// <summary>
        /// Returns whether there are any pages left on in the 
        /// navigation stack.
        /// A call to this method as well as a call to NavigateBack
        /// should always operate on the same backStack to make sure
        /// the operations are thread safe.
        /// </summary>
        /// <returns>True if there are pages left in the backstack.</returns>
        bool CanNavigateBack();

        /// <summary>
        /// Navigate back in the navigation stack. 
        /// Different from normal frame navigation where NavigateBack is  
        /// called before navigation and then you can cancel. 
        /// Here, it is called after navigation is done and you can only
        /// verify and act accordingly.
        /// </summary>
        /// <returns>True if back navigation completed successfully.</returns>
        bool NavigateBack();


    }
}
