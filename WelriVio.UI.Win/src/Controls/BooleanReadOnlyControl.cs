/*
 * Shows one of two template panels according to a Value that may be true, false or null. Every
 * change of Value, and every new template, goes through UpdateDisplay. UpdateDisplay looks up both
 * panels again each time and sets their Visibility. Value is typed as object but is cast to a
 * nullable bool, so it must hold null or a bool. Any other type makes the cast throw when Value
 * changes or when the display is updated.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WelriVio.UI.Controls
{
    [TemplatePart(Name = "BoolTrue", Type = typeof(StackPanel))]
    [TemplatePart(Name = "BoolFalse", Type = typeof(StackPanel))]
    public sealed class BooleanReadOnlyControl : Control
    {
        // Properties

        private StackPanel BoolTrue => GetTemplateChild("BoolTrue") as StackPanel;

        private StackPanel BoolFalse => GetTemplateChild("BoolFalse") as StackPanel;

        public object OffContent
        {
            get => GetValue(OffContentProperty);
            set => SetValue(OffContentProperty, value);
        }

        public static readonly DependencyProperty OffContentProperty =
            DependencyProperty.Register(nameof(OffContent), typeof(object), typeof(BooleanReadOnlyControl), new PropertyMetadata(null));

        public object OnContent
        {
            get => GetValue(OnContentProperty);
            set => SetValue(OnContentProperty, value);
        }

        public static readonly DependencyProperty OnContentProperty =
            DependencyProperty.Register(nameof(OnContent), typeof(object), typeof(BooleanReadOnlyControl), new PropertyMetadata(null));

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(object), typeof(BooleanReadOnlyControl), new PropertyMetadata(null, OnValueChanged));

        /// <summary>
        /// The cast in this callback throws if the new value is neither null nor a bool.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BooleanReadOnlyControl).OnIsOnChanged((bool?)(e.NewValue));
        }

        private void OnIsOnChanged(bool? isOn)
        {
            UpdateDisplay();
        }

        // Construction

        public BooleanReadOnlyControl()
        {
            DefaultStyleKey = typeof(BooleanReadOnlyControl);
        }

        protected override void OnApplyTemplate()
        {
            // The panels can only be found after the base template has been applied. Updating here
            // shows a Value that was set before any template existed.
            base.OnApplyTemplate();

            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            // Value true makes BoolTrue visible and collapses BoolFalse. Value false does the
            // opposite. Value null collapses both panels.
            bool? value = (bool?)Value;

            if (value != null)
            {
                // Each panel is checked separately, so a template that supplies only one of the
                // two panels still works.
                if (BoolTrue != null)
                    BoolTrue.Visibility = (bool)value ? Visibility.Visible : Visibility.Collapsed;

                if (BoolFalse != null)
                    BoolFalse.Visibility = (bool)value ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                // if the value hasn't been set, then hide everything (to support edit mode present / read mode not present scenario)
                if (BoolTrue != null)
                    BoolTrue.Visibility = Visibility.Collapsed;

                if (BoolFalse != null)
                    BoolFalse.Visibility = Visibility.Collapsed;
            }
        }
    }
}
