/*
 * Draws horizontal tick lines and right-aligned value labels for the Y range of a LineChartModel,
 * using the model's projection against this control's height. Model changes are coalesced through
 * InvalidateAxis into one low-priority UpdateAxis on the main view's dispatcher, and size changes
 * redraw directly. UpdateAxis measures one line of label text and turns that height plus a gap
 * into a value step through GetYSnap and GetTickSpacing. It then places a tick and label at each
 * step up to ActualMaxY. LayoutLabelCanvas runs last because it sizes the label canvas from the
 * finished labels.
 */
using WelriVio.UI;
using System;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Core;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Shapes;
using Windows.ApplicationModel.Core;

namespace WelriVio.UI.Charts
{
    public partial class LineChartAxis : UserControl
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register(nameof(Model), typeof(LineChartModel), typeof(LineChartAxis),
                new PropertyMetadata(null, OnModelChanged));

        public LineChartModel Model
        {
            get => (LineChartModel)GetValue(ModelProperty);
            set => this.SetValue(ModelProperty, value);
        }

        public static readonly DependencyProperty YAxisFormatProperty =
            DependencyProperty.Register(nameof(YAxisFormat), typeof(string), typeof(LineChartAxis),
                new PropertyMetadata(null, OnYAxisFormatChanged));

        static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((LineChartAxis)d).UpdateSeries((LineChartModel)e.OldValue, (LineChartModel)e.NewValue);

        public string YAxisFormat
        {
            get => (string)GetValue(YAxisFormatProperty);
            set => this.SetValue(YAxisFormatProperty, value);
        }
        /// <summary>
        /// Kept in step with YAxisFormat by OnYAxisFormatChanged, and used as the format string for
        /// label values.
        /// </summary>
        string _sYAxisFormat;
        static void OnYAxisFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((LineChartAxis)d)._sYAxisFormat = e.NewValue as string;

        public LineChartAxis()
        {
            this.InitializeComponent();
            this.LayoutRoot.SizeChanged += LayoutRoot_SizeChanged;
        }

        private void LayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e) => this.UpdateAxis();

        private void UpdateSeries(LineChartModel oldval, LineChartModel newval)
        {
            if (oldval != null)
                oldval.Changed -= Model_Changed;

            if (newval != null)
                newval.Changed += Model_Changed;

            this.InvalidateAxis();
        }

        private void Model_Changed(object sender, EventArgs e) => this.InvalidateAxis();

        /// <summary>
        /// Set while an UpdateAxis is queued. UpdateAxis clears it, so a burst of Changed events
        /// leads to one redraw.
        /// </summary>
        private bool _bIsAxisInvalid = false;
        private async void InvalidateAxis()
        {
            if (_bIsAxisInvalid)
                return;

            _bIsAxisInvalid = true;
            await CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Low, this.UpdateAxis);
        }

        private void UpdateAxis()
        {
            _bIsAxisInvalid = false;

            this.AxisLabelCanvas.Children.Clear();
            this.AxisTickCanvas.Children.Clear();

            // With zero height there is nothing to project into, so both canvases are hidden.
            if (this.Model == null || this.LayoutRoot.ActualHeight == 0)
            {
                this.AxisLabelCanvas.Visibility = Visibility.Collapsed;
                this.AxisTickCanvas.Visibility = Visibility.Collapsed;
                return;
            }
            this.AxisLabelCanvas.Visibility = Visibility.Visible;
            this.AxisTickCanvas.Visibility = Visibility.Visible;

            double lineHeight = GetTextHeight();
            // Ticks must be at least one text line plus 4 pixels apart, so labels cannot overlap.
            double minDistance = lineHeight + 4;

            // Get the number we should snap ticks to
            double yTickSnap = GetYSnap(minDistance);
            // Get the distance between each tick
            double yTickSpacing = GetTickSpacing(minDistance, yTickSnap);

            // Starts at the first multiple of the snap at or above ActualMinY. With ActualMinY 13,
            // snap 10 and spacing 40, ticks fall at 20, 60, 100 and so on. A value equal to
            // ActualMaxY gets no tick.
            double curValue = Math.Ceiling(this.Model.ActualMinY / yTickSnap) * yTickSnap;
            while (curValue < this.Model.ActualMaxY)
            {
                // The value is flipped because canvas Y grows downward. Rounding, plus the
                // half-pixel offset below, puts the 1-pixel stroke on a single pixel row.
                var y = Math.Round(this.LayoutRoot.ActualHeight - this.Model.ProjectY(curValue, this.LayoutRoot.ActualHeight));
                var line = new Line();
                line.Stroke = this.Foreground;
                line.StrokeThickness = 1;
                line.X1 = 0;
                line.Y1 = y - .5;
                line.X2 = this.AxisTickCanvas.Width;
                line.Y2 = y - .5;
                this.AxisTickCanvas.Children.Add(line);

                TextBlock tb;
                // Without a format, values use the default double ToString of the current culture.
                if (string.IsNullOrEmpty(this.YAxisFormat))
                    tb = this.CreateLabel(curValue.ToString());
                else
                    tb = this.CreateLabel(curValue.ToString(this._sYAxisFormat));
             
                // Centers the label vertically on its tick.
                var ty = y - lineHeight / 2d;
                Canvas.SetTop(tb, ty);
                this.AxisLabelCanvas.Children.Add(tb);

                curValue += yTickSpacing;
            }

            LayoutLabelCanvas();
        }

        /// <summary>
        /// Given a must-pass-over distance what number should we snap stepping to?
        /// </summary>
        /// <param name="minDistance">pixels</param>
        private double GetYSnap(double minDistance)
        {
            var min = this.Model.ActualMinY;
            // Converts the pixel gap into a value span: ProjectYBack of minDistance minus
            // ActualMinY.
            var value = this.Model.ProjectYBack(minDistance, this.LayoutRoot.ActualHeight) - min; 

            // Picks the power of ten just below the span, from .01 up to 100. A span of 37 snaps
            // to 10, and a span of .5 snaps to .1.
            double snap = 1;
            if (value < .1)
                snap = .01;
            else if (value < 1)
                snap = .1;
            else if (value < 10)
                snap = 1;
            else if (value < 100)
                snap = 10;
            else if (value < 1000)
                snap = 100;

            return snap;
        }

        /// <summary>
        /// Given the must-pass-over distance and the value we need to snap to what
        /// is the actual stepping between tick marks?
        /// </summary>
        private double GetTickSpacing(double minDistance, double snap)
        {
            var min = this.Model.ActualMinY;
            var value = this.Model.ProjectYBack(minDistance, this.LayoutRoot.ActualHeight) - min;  
            // Rounds the span up to a whole number of snaps, so ticks are at least minDistance
            // apart. A span of 37 with snap 10 gives a spacing of 40.
            var spacing = Math.Ceiling(value / snap) * snap;

            return spacing;
        }

        private void LayoutLabelCanvas()
        {
            var labelWidth = 0d;

            // Each child is cast to TextBlock. Only labels are added to this canvas, and
            // GetTextHeight removes its probe before the labels are made. An infinite size
            // measures each label's natural unwrapped width.
            foreach (TextBlock tb in this.AxisLabelCanvas.Children)
            {
                Size s = new Size(double.PositiveInfinity, double.PositiveInfinity);
                tb.Measure(s);
                var w = tb.DesiredSize.Width;
                if (w > labelWidth) labelWidth = w;
            }

            // The canvas is as wide as the widest label plus 5 pixels. Each label's left is set so
            // its right edge lines up at the widest label's width.
            this.AxisLabelCanvas.Width = labelWidth + 5;
            foreach (TextBlock tb in this.AxisLabelCanvas.Children)
            {
                Canvas.SetLeft(tb, labelWidth - tb.DesiredSize.Width);
            }
        }

        private double GetTextHeight()
        {
            double lineHeight;
            var tb = CreateLabel("M");
            // The capital M probe is measured while in the label canvas, so it uses the text
            // settings the real labels get there. It is removed again before any label is added.
            this.AxisLabelCanvas.Children.Add(tb);
            Size s = new Size(double.PositiveInfinity, double.PositiveInfinity);
            tb.Measure(s);
            lineHeight = tb.DesiredSize.Height;
            this.AxisLabelCanvas.Children.Remove(tb);

            return lineHeight;
        }

        private TextBlock CreateLabel(string text)
        {
            var tbLabel = new TextBlock();
            tbLabel.Text = text;

            return tbLabel;
        }
    }
}
