// Stand-in for Microsoft.Xaml.Interactivity.Interaction (XAML Behaviors SDK, not served): the Behaviors attached property.
using System.Collections.Generic;
using Windows.UI.Xaml;

namespace Microsoft.Xaml.Interactivity
{
    public static class Interaction
    {
        public static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("Behaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null, OnBehaviorsChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                // Unlike the SDK, behaviours attach at once here and stay attached through
                // Unloaded.
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        public static void SetBehaviors(DependencyObject obj, BehaviorCollection value)
        {
            obj.SetValue(BehaviorsProperty, value);
        }

        public static IEnumerable<object> ExecuteActions(object sender, ActionCollection actions, object parameter)
        {
            var results = new List<object>();
            if (actions != null)
            {
                foreach (var action in actions)
                {
                    results.Add(((IAction)action).Execute(sender, parameter));
                }
            }
            return results;
        }

        private static void OnBehaviorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as BehaviorCollection)?.Detach();
            (e.NewValue as BehaviorCollection)?.Attach(d);
        }
    }
}
