/*
 * Contract for views that respond when navigation enters or leaves an action. Each call gets
 * action arguments, the frame's NavigationEventArgs and a shared state dictionary.
 */
using System.Collections.Generic;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IActionNavigationAware
    {
        void OnActionNavigatedFrom(ActionNavigationEventArgs ae, NavigationEventArgs e,
            IDictionary<string, object> state);

        void OnActionNavigatedTo(ActionNavigationEventArgs ae, NavigationEventArgs e,
            IDictionary<string, object> state);
    }
}
