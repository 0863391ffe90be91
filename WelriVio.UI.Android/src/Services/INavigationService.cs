using Android.App;
using WelriVio.UI.Controls;

namespace WelriVio.UI.Services
{
    public interface INavigationService
    {
        /// <summary>
        /// Creates a new menu instance of type T for the app.
        /// </summary>
        void SetAppMenu<T>() where T : INavigationMenu, new();
        bool HasAppMenu { get; }
        INavigationMenu AppNavigationMenu { get; set; }

        void NavigateTo<TActivity>() where TActivity : Activity;

        /// <summary>
        /// The parameter reaches the activity in its intent (NavigationHelper.GetNavigationParameter).
        /// </summary>
        void NavigateTo<TActivity, TNavParam>(TNavParam navParam) where TActivity : Activity where TNavParam : class;

        void NavigateTo<TNavParam>(NavigationLocation location, TNavParam navParam) where TNavParam : class;

        /// <summary>
        /// Starts the activity as the only one, so back leaves the app.
        /// </summary>
        void NavigateToRoot<TActivity>() where TActivity : Activity;

        void NavigateToRoot<TActivity, TNavParam>(TNavParam navParam) where TActivity : Activity where TNavParam : class;

        bool CanNavigateBack();

        void NavigateBack();
    }
}
