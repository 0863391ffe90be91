/*
 * Phone-icon action that navigates to the RemoteAssistance page, passing the record parameter it
 * was built with. Its enabled state is read from the service's IsOnline once at construction and
 * again at each execute. A tap while offline therefore only disables the item and does not
 * navigate.
 */
using System.Threading.Tasks;
using WelriVio.UI.Controls;
using WelriVio.UI.Icons;
using WelriVio.UI.Navigation;

namespace WelriVio.Framework.RemoteAssistance
{
    /// <summary>
    /// Toolbar command that opens the remote-assistance contacts for a record; enabled while the
    /// remote-assistance service is online.
    /// </summary>
    public sealed class RemoteAssistanceCommandItem : CommandItem
    {
        public const string PageName = "RemoteAssistance";

        public static readonly NavigationLocation Location = PageLocation.FromName(PageName);

        private readonly INavigator _navigator;
        private readonly IRemoteAssistanceService _remoteAssistanceService;
        private readonly RemoteAssistNavParam _parameter;

        public RemoteAssistanceCommandItem(INavigator navigator, IRemoteAssistanceService remoteAssistanceService, RemoteAssistNavParam parameter)
        {
            _navigator = navigator;
            _remoteAssistanceService = remoteAssistanceService;
            _parameter = parameter;
            Icon = IconUtils.Phone;
            ShowAsAction = CommandPriority.Always;
            // IsOnline is not read again until the item is executed, so this state can go stale.
            IsEnabled = remoteAssistanceService.IsOnline;
        }

        protected override async Task OnExecuteAsync()
        {
            IsEnabled = _remoteAssistanceService.IsOnline;
            if (IsEnabled)
            {
                // A null parameter navigates without a navigation parameter.
                await _navigator.NavigateToAsync(Location, _parameter?.ToNavigationParameter());
            }
        }
    }
}
