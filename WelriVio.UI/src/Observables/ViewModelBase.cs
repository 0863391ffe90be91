/*
 * Makes a view model that holds child observables and keeps them in step with its own state. A
 * child added to it takes on the parent's current active state, and a removed child is set
 * inactive. Changes to IsActive and navigation notifications are then passed on to every child
 * that implements the matching interface.
 */
using System.Collections.Generic;
using System.Linq;
using WelriVio.UI.Navigation;
using WelriVio.Utility;

namespace WelriVio.UI.Observables
{
    public class ViewModelBase : ObservableBase, IActivable, INavigatedTo
    {
        private readonly List<ObservableBase> _children = new List<ObservableBase>();
        private bool _isActive;

        public virtual ILogger Logger { get; set; }

        public IReadOnlyList<ObservableBase> Children => _children ?? (IReadOnlyList<ObservableBase>)new ObservableBase[0];

        public bool IsActive
        {
            get => _isActive;
            set
            {
                // Only a real change raises PropertyChanged and pushes the new state to children.
                if (_isActive != value)
                {
                    _isActive = value;
                    OnPropertyChanged(nameof(IsActive));
                    IsActiveChanged();
                }
            }
        }

        public void AddChild(ObservableBase observable)
        {
            // Adding a child twice does nothing, and OnAddChild is not called again.
            if (!_children.Contains(observable))
            {
                _children.Add(observable);
                if (observable is IActivable activable)
                {
                    // A new child takes the parent's current state, so adding it under an active
                    // parent activates it at once.
                    activable.IsActive = IsActive;
                }
                OnAddChild(observable);
            }
        }

        protected virtual void OnAddChild(ObservableBase observable) { }

        public void RemoveChild(ObservableBase observable)
        {
            if (_children.Remove(observable))
            {
                if (observable is IActivable activable)
                {
                    // A removed child is always set inactive, whatever the parent's state.
                    activable.IsActive = false;
                }
                OnRemoveChild(observable);
            }
        }

        protected virtual void OnRemoveChild(ObservableBase observable) { }

        private void IsActiveChanged()
        {
            OnIsActiveChanged();
        }

        protected virtual void OnIsActiveChanged()
        {
            // An override that does not call the base method stops the state from reaching
            // children.
            foreach (IActivable child in _children.OfType<IActivable>())
            {
                child.IsActive = IsActive;
            }
        }

        public virtual void OnNavigatedTo(NavigatedToArgs args)
        {
            // Children receive the same args in the order they were added.
            foreach (INavigatedTo child in Children.OfType<INavigatedTo>())
            {
                child.OnNavigatedTo(args);
            }
        }
    }
}
