/*
 * Navigation-aware top app bar view model with a settable open flag.
 */
using WelriVio.UI.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface ITopAppBarUserControlViewModel : INavigationAware
    {

        bool IsAppBarOpen { get; set; }
    }
}
