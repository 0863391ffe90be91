// Stand-in for Microsoft.Xaml.Interactivity.ActionCollection (XAML Behaviors SDK, not served): the actions a trigger runs.
using Windows.UI.Xaml;

namespace Microsoft.Xaml.Interactivity
{
    public sealed class ActionCollection : DependencyObjectCollection
    {
    }
}
