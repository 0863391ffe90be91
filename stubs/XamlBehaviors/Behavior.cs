// Stand-in for Microsoft.Xaml.Interactivity.Behavior and Behavior<T> (XAML Behaviors SDK, not served).
using System;
using Windows.UI.Xaml;

namespace Microsoft.Xaml.Interactivity
{
    public abstract class Behavior : DependencyObject, IBehavior
    {
        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject associatedObject)
        {
            if (AssociatedObject == associatedObject)
            {
                return;
            }
            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached to another element.");
            }
            AssociatedObject = associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        /// <summary>
        /// No type check on attach here, unlike the SDK, which throws there. A mismatched element
        /// fails only when this cast runs.
        /// </summary>
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
