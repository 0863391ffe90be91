/*
 * Draws a horizontal time axis as vertical tick marks and date-time labels on two canvases, placed
 * with the projection of the bound LineChartModel. Setting Model subscribes to that model's
 * Changed event. Each change queues one low-priority redraw on the main view's dispatcher, while a
 * size change redraws at once. A redraw measures a sample label to get the minimum tick spacing in
 * pixels, turns that spacing into a time span, snaps it to 5, 10, 30 or 60-minute steps or a
 * multiple of them, and places ticks from the first snapped time up to the end of the axis.
 */
namespace WelriVio.UI.Charts
{
    using System;
    using System.Collections.Generic;
    using Windows.ApplicationModel.Core;
    using Windows.Foundation;
    using Windows.UI.Core;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Media;
    using Windows.UI.Xaml.Shapes;

    public partial class LineChartDateAxis : UserControl
    {
        /// <summary>
        /// True while an UpdateAxis call is queued on the dispatcher, and cleared as the first step
        /// of UpdateAxis, so any number of model changes made before it runs cause only one redraw.
        /// </summary>
        private bool _bIsAxisInvalid;

        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            nameof(Model), typeof(LineChartModel), typeof(LineChartDateAxis),
            new PropertyMetadata(null, OnModelChanged));

        public LineChartModel Model
        {
            get => (LineChartModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        /// <summary>
        /// Moves the Changed subscription from the old model to the new one, so only the current
        /// model can trigger redraws.
        /// </summary>
        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LineChartDateAxis)d).UpdateSeries((LineChartModel)e.OldValue, (LineChartModel)e.NewValue);
        }

        public LineChartDateAxis()
        {
            this.InitializeComponent();
            // A size change redraws right away rather than going through InvalidateAxis, because
            // tick positions depend on ActualWidth.
            this.LayoutRoot.SizeChanged += this.LayoutRoot_SizeChanged;
        }

        private void LayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateAxis();
        }

        private void UpdateSeries(LineChartModel oldval, LineChartModel newval)
        {
            if (oldval != null)
                oldval.Changed -= this.Model_Changed;

            if (newval != null)
                newval.Changed += this.Model_Changed;

            this.InvalidateAxis();
        }


        private void Model_Changed(object sender, EventArgs e)
        {
            this.InvalidateAxis();
        }

        private async void InvalidateAxis()
        {
            // A redraw is already queued, so this change will be picked up when it runs.
            if (this._bIsAxisInvalid == true)
                return;
            this._bIsAxisInvalid = true;
            // Low priority lets higher-priority work run first, and it lets more Changed events
            // arrive and be absorbed by the flag before the axis is rebuilt.
            await CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Low, this.UpdateAxis);
        }

        private void UpdateAxis()
        {
            this._bIsAxisInvalid = false;
            this.AxisLabelCanvas.Children.Clear();
            this.AxisTickCanvas.Children.Clear();

            // With no model, no points inside the limits, or zero width, both canvases are hidden
            // and left empty.
            if (this.Model == null || this.Model.HasData == false || this.LayoutRoot.ActualWidth == 0)
            {
                this.AxisLabelCanvas.Visibility = Visibility.Collapsed;
                this.AxisTickCanvas.Visibility = Visibility.Collapsed;
                return;
            }

            this.AxisLabelCanvas.Visibility = Visibility.Visible;
            this.AxisTickCanvas.Visibility = Visibility.Visible;

            Size labelsizeX;

            // The current time is formatted the same way as the real labels, so its width stands
            // in for the width of every label.
            labelsizeX = this.GetLabelSize(DateTime.Now.ToString());
            this.AxisLabelCanvas.Height = labelsizeX.Height;

            double minSpacingWide = labelsizeX.Width + 10;   // labelsize + padding
            long xsnap = this.GetXSnap(minSpacingWide);
            long spacingWide = this.GetTickSpacing(minSpacingWide, xsnap);
            // Rounds ActualMinX up to a multiple of the snap. DateTime ticks count from
            // DateTime.MinValue, so the first tick falls on a whole 5, 10, 30 or 60-minute mark.
            long t = (long)Math.Ceiling((double)this.Model.ActualMinX.Ticks / xsnap) * xsnap;
            for (; t < this.Model.ActualMaxX.Ticks; t += spacingWide)
            {
                DateTime tickTime = DateTime.MinValue.AddTicks(t);
                double pos = Math.Round(this.Model.ProjectX(tickTime, this.LayoutRoot.ActualWidth));

                Line tick = new Line();
                tick.Stroke = this.Foreground;
                tick.StrokeThickness = 1;
                // Rounding pos and then subtracting half a pixel puts the 1-pixel stroke on a
                // single pixel column instead of spreading it across two.
                tick.X1 = pos - 0.5;
                tick.Y1 = 0;
                tick.X2 = pos - 0.5;
                tick.Y2 = this.AxisTickCanvas.Height;
                this.AxisTickCanvas.Children.Add(tick);

                var label = this.CreateLabel(tickTime.ToString());
                // A label is added only if its full width fits inside the axis; its tick is still
                // drawn.
                if (pos + labelsizeX.Width <= this.LayoutRoot.ActualWidth)
                {
                    Canvas.SetLeft(label, pos);
                    this.AxisLabelCanvas.Children.Add(label);
                }
            }
        }

        /// <summary>
        /// Converts minDistance pixels into a time span through ProjectXBack and picks a round step
        /// for it. For example, a 600 px axis covering 6 hours with a minimum distance of 120 px
        /// gives 72 minutes, which is not under 60, so the snap is 60 minutes. A span of 20 minutes
        /// would give 10.
        /// </summary>
        private long GetXSnap(double minDistance)
        {
            long minTicks = this.Model.ActualMinX.Ticks;
            long stepSize = this.Model.ProjectXBack(minDistance, this.LayoutRoot.ActualWidth).Ticks - minTicks;
            if (stepSize < TimeSpan.FromMinutes(10).Ticks)
                return TimeSpan.FromMinutes(5).Ticks;
            if (stepSize < TimeSpan.FromMinutes(30).Ticks)
                return TimeSpan.FromMinutes(10).Ticks;
            if (stepSize < TimeSpan.FromMinutes(60).Ticks)
                return TimeSpan.FromMinutes(30).Ticks;
            return TimeSpan.FromMinutes(60).Ticks;
        }

        /// <summary>
        /// Rounds the same time span up to a multiple of snap, so ticks stay on snap boundaries and
        /// are never closer than minDistance. For example, 72 minutes with a 60-minute snap gives
        /// 120 minutes, and on a 0:00–6:00 axis the ticks fall at 0:00, 2:00 and 4:00.
        /// </summary>
        private long GetTickSpacing(double minDistance, long snap)
        {
            long minTicks = this.Model.ActualMinX.Ticks;
            return (long)(Math.Ceiling((double)(this.Model.ProjectXBack(minDistance, this.LayoutRoot.ActualWidth).Ticks - minTicks) / snap) * snap);
        }

        private Size GetLabelSize(string text)
        {
            var label = this.CreateLabel(text);
            // The label is measured while inside the label canvas and then removed, so the canvas
            // is left as it was.
            this.AxisLabelCanvas.Children.Add(label);

            Size availableSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            label.Measure(availableSize);
            Size result = label.DesiredSize;

            this.AxisLabelCanvas.Children.Remove(label);

            return result;
        }

        private TextBlock CreateLabel(string text)
        {
            var result = new TextBlock();
            result.Text = text;
            return result;
        }
    }
}
