/*
 * A view model base that forwards navigation callbacks to every child that is itself
 * navigation-aware, logging each entry and exit when a logger is set.
 */
using System.Collections.Generic;
using System.Linq;
using WelriVio.UI.Navigation;
using WelriVio.Utility;
using Windows.UI.Xaml.Navigation;

namespace WelriVio.UI.Observables
{
    public class ViewModel : ViewModelBase, INavigationAware
    {
        public virtual void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            Logger?.Trace("NavigatedTo: {0}", this.GetType().Name);
            // Children receive the same state dictionary as the parent, so keys used by a parent
            // and its children share one namespace.
            foreach (var child in Children.OfType<INavigationAware>())
            {
                child.OnNavigatedTo(e, state);
            }
        }

        public virtual void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            Logger?.Trace("NavigatedFrom: {0}", this.GetType().Name);
            foreach (var child in Children.OfType<INavigationAware>())
            {
                child.OnNavigatedFrom(e, state);
            }
        }
    }
}
