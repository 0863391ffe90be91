/*
 * Displays content through a template element that is clipped from the left to a share of its
 * width equal to Proportion divided by MaxProportion. Changes to either property, and size changes
 * of that element, all funnel into UpdateClip. Clipping only happens after OnApplyTemplate has
 * found the element named ClipElement; until then UpdateClip does nothing.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Data;

namespace WelriVio.UI.Controls
{
    [TemplatePart(Name = ClipElementName, Type = typeof(FrameworkElement))]
    public sealed class ProportionDisplayItem : ContentControl
    {
        public ProportionDisplayItem()
        {
            this.DefaultStyleKey = typeof(ProportionDisplayItem);
        }

        private const string ClipElementName = "ClipElement";

        private FrameworkElement _clipElement;

        public static readonly DependencyProperty ProportionProperty =
            DependencyProperty.Register("Proportion", typeof(double), typeof(ProportionDisplayItem), new PropertyMetadata(0.0, OnProportionChanged));

        public double Proportion
        {
            get { return (double)GetValue(ProportionProperty); }
            set { SetValue(ProportionProperty, value); }
        }

        static void OnProportionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProportionDisplayItem)d).UpdateClip();
        }

        public static readonly DependencyProperty MaxProportionProperty =
            DependencyProperty.Register("MaxProportion", typeof(double), typeof(ProportionDisplayItem), new PropertyMetadata(0.0, OnMaxProportionChanged));

        public double MaxProportion
        {
            get { return (double)GetValue(MaxProportionProperty); }
            set { SetValue(MaxProportionProperty, value); }
        }

        static void OnMaxProportionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProportionDisplayItem)d).UpdateClip();
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Detaches from the element of any previous template so a re-applied template leaves
            // no handler on the old element.
            if (_clipElement != null)
                _clipElement.SizeChanged -= ClipElement_SizeChanged;

            _clipElement = GetTemplateChild(ClipElementName) as FrameworkElement;

            if (_clipElement != null)
                _clipElement.SizeChanged += ClipElement_SizeChanged;
        }

        /// <summary>
        /// The clip is stored in absolute pixels, so it must be rebuilt whenever the element's
        /// width or height changes.
        /// </summary>
        private void ClipElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateClip();
        }

        private void UpdateClip()
        {
            if (_clipElement != null)
            {
                // A MaxProportion of zero or less shows the full width. For Proportion 3,
                // MaxProportion 4 and width 200 the fraction is 0.75, giving a clip width of 150.
                var fraction = MaxProportion > 0 ? Proportion / MaxProportion : 1;
                // Caps the clip at the element's width when Proportion exceeds MaxProportion, so
                // Proportion 6 over 4 gives 300, cut to 200.
                fraction = Math.Min(_clipElement.ActualWidth, fraction * _clipElement.ActualWidth);

                // The rectangle starts at the left edge and keeps the full height, so only the
                // right side is hidden.
                _clipElement.Clip = new RectangleGeometry { Rect = new Rect(0, 0, fraction, _clipElement.ActualHeight) };
            }
        }
    }
}
