/*
 * Keeps a bool Value in step with a ToggleSwitch found in the control template, in both
 * directions. Setting Value pushes it into the switch through the property-changed callback, and
 * toggling the switch writes IsOn back into Value. The Toggled handler is detached while that
 * write-back runs, so the callback's assignment to IsOn cannot re-enter the handler.
 * OnApplyTemplate hooks the handler onto the switch that the current template supplies.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WelriVio.UI.Controls
{
    [TemplatePart(Name = "BoolButton", Type = typeof(ToggleSwitch))]
    public sealed partial class BooleanControl : Control
    {
        // Properties

        private ToggleSwitch BoolButton => GetTemplateChild("BoolButton") as ToggleSwitch;

        public object OffContent
        {
            get => GetValue(OffContentProperty);
            set => SetValue(OffContentProperty, value);
        }

        public static readonly DependencyProperty OffContentProperty =
            DependencyProperty.Register(nameof(OffContent), typeof(object), typeof(BooleanControl), new PropertyMetadata(null));

        public object OnContent
        {
            get => GetValue(OnContentProperty);
            set => SetValue(OnContentProperty, value);
        }

        public static readonly DependencyProperty OnContentProperty =
            DependencyProperty.Register(nameof(OnContent), typeof(object), typeof(BooleanControl), new PropertyMetadata(null));

        public bool Value
        {
            get => (bool)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(bool), typeof(BooleanControl), new PropertyMetadata(false, OnValueChanged));

        /// <summary>
        /// Runs for every change of Value, including changes that come from the switch itself. The
        /// cast assumes the sender is a BooleanControl.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BooleanControl).OnIsOnChanged((bool)e.NewValue);
        }

        private void OnIsOnChanged(bool isOn)
        {
            // Before a template has been applied the lookup returns null, so the new value is only
            // stored and nothing is shown.
            if (BoolButton != null)
                BoolButton.IsOn = isOn;
        }

        // Construction

        public BooleanControl()
        {
            DefaultStyleKey = typeof(BooleanControl);
        }

        protected override void OnApplyTemplate()
        {
            // De-attach events here
            AddEvents(false);

            base.OnApplyTemplate();

            // Attach events here
            AddEvents(true);
        }

        private void BoolSwitch_Toggled(object sender, RoutedEventArgs e)
        {
            // De-attach events here
            AddEvents(false);

            // Perform the required actions here
            UpdateFromInput(sender as ToggleSwitch);

            // Attach events here
            AddEvents(true);
        }

        /// <summary>
        /// Removing the handler before adding it means that calling this with true several times
        /// leaves a single subscription. Calling it with false only removes the handler.
        /// </summary>
        private void AddEvents(bool add)
        {
            var boolButton = BoolButton;
            if (boolButton == null)
                return;

            boolButton.Toggled -= BoolSwitch_Toggled;
            if (add)
                boolButton.Toggled += BoolSwitch_Toggled;
        }

        private void UpdateFromInput(ToggleSwitch ts)
        {
            if (ts != null)
            {
                // Assigning Value raises OnValueChanged, which sets IsOn back to the same state.
                // The handler is detached at this point, so this does not loop.
                Value = ts.IsOn;
            }
        }
    }
}
