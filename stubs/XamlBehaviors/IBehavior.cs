// Stand-in for Microsoft.Xaml.Interactivity.IBehavior (XAML Behaviors SDK, not served): a behaviour attached to one element.
using Windows.UI.Xaml;

namespace Microsoft.Xaml.Interactivity
{
    public interface IBehavior
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject associatedObject);

        void Detach();
    }
}
