/*
 * Drives visual states and element visibility from whether the shell's menu is collapsed. Each
 * trigger adds a weak reference to itself to a static list and reads Shell.Current when it is
 * constructed. NotifyMenuUpdate later re-reads the shell for every trigger still alive and drops
 * collected ones. The attached VisibilityOnTrigger property binds an element's Visibility to the
 * IsActive of a trigger made just for that element, so the element follows the menu through the
 * same notifications.
 */
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace WelriVio.UI.Navigation
{
    public class MenuCollapsedTrigger : StateTriggerBase
    {
        public static readonly DependencyProperty VisibilityOnTriggerProperty =
            DependencyProperty.RegisterAttached("VisibilityOnTrigger", typeof(Visibility?), typeof(FrameworkElement), new PropertyMetadata(
                null,
                OnVisibilityOnTriggerChanged));

        public static Visibility GetVisibilityOnTrigger(DependencyObject obj)
        {
            return (Visibility)obj.GetValue(VisibilityOnTriggerProperty);
        }

        public static void SetVisibilityOnTrigger(DependencyObject obj, Visibility value)
        {
            obj.SetValue(VisibilityOnTriggerProperty, value);
        }

        private static void OnVisibilityOnTriggerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)d;

            // Removing the attached value locally also removes the Visibility binding set below,
            // so Visibility falls back to its default or inherited value.
            if (element.ReadLocalValue(VisibilityOnTriggerProperty) == DependencyProperty.UnsetValue)
            {
                element.ClearValue(FrameworkElement.VisibilityProperty);
                return;
            }

            Visibility visibility = GetVisibilityOnTrigger(element);

            // Each element gets its own trigger as binding source; its constructor registers it,
            // so NotifyMenuUpdate keeps its IsActive current.
            Binding binding = new Binding
            {
                Path = new PropertyPath(nameof(MenuCollapsedTrigger.IsActive)),
                Source = new MenuCollapsedTrigger(),
                Converter = new Converters.VisibilityConverter(),
            };

            // Only Collapsed adds the "Invert" converter parameter; every other value binds
            // without one.
            if (visibility == Visibility.Collapsed)
            {
                binding.ConverterParameter = "Invert";
            }

            element.SetBinding(FrameworkElement.VisibilityProperty, binding);
        }

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(MenuCollapsedTrigger), new PropertyMetadata(false));

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>
        /// Weak references let triggers be collected; dead entries stay in the list until the next
        /// NotifyMenuUpdate.
        /// </summary>
        private static List<System.WeakReference<MenuCollapsedTrigger>> allTriggers = new List<System.WeakReference<MenuCollapsedTrigger>>();

        public MenuCollapsedTrigger()
        {
            allTriggers.Add(new System.WeakReference<MenuCollapsedTrigger>(this));

            Update();
        }

        private void Update()
        {

            var shell = Shell.Current;

            var active = shell != null && shell.IsMenuCollapsed;
            // IsActive is set alongside SetActive so bindings such as the Visibility one above see
            // the change; a missing shell counts as not collapsed.
            IsActive = active;
            SetActive(active);

        }

        internal static void NotifyMenuUpdate()
        {
            // Dead references are gathered first and removed after the loop, because removing from
            // allTriggers while enumerating it would throw.
            HashSet<System.WeakReference<MenuCollapsedTrigger>> triggersToRemove = new HashSet<System.WeakReference<MenuCollapsedTrigger>>();

            foreach (var trigger in allTriggers)
            {
                if (trigger.TryGetTarget(out MenuCollapsedTrigger target))
                {
                    target.Update();
                }
                else
                {
                    triggersToRemove.Add(trigger);
                }
            }

            allTriggers.RemoveAll(x => triggersToRemove.Contains(x));
        }

    }
}
