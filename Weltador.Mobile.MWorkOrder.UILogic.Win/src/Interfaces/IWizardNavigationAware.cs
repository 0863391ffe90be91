/*
 * Wizard navigation hooks. The leaving call needs a concrete Dictionary, while the entering call
 * accepts any IDictionary.
 */
using System.Collections.Generic;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IWizardNavigationAware
    {
        void OnNavigatedFrom_W(NavigationEventArgs e, object suspending, Dictionary<string, object> state);
        void OnNavigatedTo_W(NavigationEventArgs e, NavigationMode navigationMode, IDictionary<string, object> state);
    }
}
