/*
 * Maps the framework's ISystemNavigator requests onto this app's activities through the navigation
 * service. Login, sync monitor and home go through NavigateToRoot, while About is opened with
 * NavigateTo. Each method navigates synchronously and returns an already completed task holding
 * true, whatever the navigation did.
 */
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Screens;
using WelriVio.Framework.UI.Activities;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;

namespace Weltador.Mobile.MWorkOrder.Services
{
    /// <summary>
    /// The app's screens behind the framework's fixed destinations: login, sync monitor, home and
    /// about.
    /// </summary>
    class SystemNavigator : ISystemNavigator
    {
        private readonly INavigationService _navigationService;

        public SystemNavigator(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public Task<bool> NavigateToLoginAsync()
        {
            _navigationService.NavigateToRoot<MWOLogin>();
            return Task.FromResult(true);
        }

        public Task<bool> NavigateToSyncMonitorAsync()
        {
            _navigationService.NavigateToRoot<SyncMonitor>();
            return Task.FromResult(true);
        }

        public Task<bool> NavigateToAppHomeAsync()
        {
            _navigationService.NavigateToRoot<TabbedHomeScreen>();
            return Task.FromResult(true);
        }

        public Task<bool> NavigateToAboutAsync()
        {
            _navigationService.NavigateTo<MWOAbout>();
            return Task.FromResult(true);
        }
    }
}
