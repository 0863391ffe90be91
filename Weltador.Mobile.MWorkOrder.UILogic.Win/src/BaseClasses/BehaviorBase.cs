using Microsoft.Xaml.Interactivity;
using Windows.UI.Xaml;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.BaseClasses
{
    /// <summary>
    /// Base for the app's behaviours: a XAML behaviour whose element is reachable as its own type.
    /// </summary>
    public abstract class BehaviorBase<T> : Behavior<T> where T : DependencyObject
    {
        public new T AssociatedObject => base.AssociatedObject;
    }
}
