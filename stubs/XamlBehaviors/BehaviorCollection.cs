// Stand-in for Microsoft.Xaml.Interactivity.BehaviorCollection (XAML Behaviors SDK, not served): attaches its behaviours to its owner.
using Windows.Foundation.Collections;
using Windows.UI.Xaml;

namespace Microsoft.Xaml.Interactivity
{
    public sealed class BehaviorCollection : DependencyObjectCollection
    {
        public BehaviorCollection()
        {
            VectorChanged += OnVectorChanged;
        }

        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = associatedObject;
            foreach (var item in this)
            {
                ((IBehavior)item).Attach(associatedObject);
            }
        }

        public void Detach()
        {
            foreach (var item in this)
            {
                ((IBehavior)item).Detach();
            }
            AssociatedObject = null;
        }

        /// <summary>
        /// Removed or reset items stay attached here; the SDK collection detaches them.
        /// </summary>
        private void OnVectorChanged(IObservableVector<DependencyObject> sender, IVectorChangedEventArgs e)
        {
            if (AssociatedObject != null && (e.CollectionChange == CollectionChange.ItemInserted || e.CollectionChange == CollectionChange.ItemChanged))
            {
                ((IBehavior)this[(int)e.Index]).Attach(AssociatedObject);
            }
        }
    }
}
