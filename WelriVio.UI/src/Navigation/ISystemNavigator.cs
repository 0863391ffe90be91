/*
 * Four async navigations to fixed destinations: login, sync monitor, app home and about. Each
 * returns a bool task.
 */
namespace WelriVio.UI.Navigation
{
    using System.Threading.Tasks;

    public interface ISystemNavigator
    {
        Task<bool> NavigateToLoginAsync();

        Task<bool> NavigateToSyncMonitorAsync();

        Task<bool> NavigateToAppHomeAsync();

        Task<bool> NavigateToAboutAsync();
    }
}
