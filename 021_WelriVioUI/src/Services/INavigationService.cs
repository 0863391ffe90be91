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
    }
}
