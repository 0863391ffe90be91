/*
 * Draws each series of a LineChartModel as a shaded area under a thick line, on a canvas sized to
 * the control. Assigning Model moves the Changed subscription to the new model. Each Changed event
 * goes through InvalidateData, which queues at most one low-priority UpdateData on the main view's
 * dispatcher, while a size change redraws at once. UpdateData rebuilds every shape, trims each
 * series to the visible X range and projects values into canvas pixels.
 */
using WelriVio.UI;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using Windows.ApplicationModel.Core;
using Windows.System;

namespace WelriVio.UI.Charts
{
    public partial class LineChart : UserControl
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register(nameof(Model), typeof(LineChartModel), typeof(LineChart),
                new PropertyMetadata(null, OnModelChanged));

        public LineChartModel Model
        {
            get => (LineChartModel)GetValue(ModelProperty);
            set => this.SetValue(ModelProperty, value);
        }

        static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((LineChart)d).UpdateSeries((LineChartModel)e.OldValue, (LineChartModel)e.NewValue);

        public LineChart()
        {
            this.InitializeComponent();

            this.LayoutRoot.SizeChanged += LayoutRoot_SizeChanged;
        }

        private void LayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The clip cuts off the lines that run to points kept just outside the visible X
            // range. The canvas size set here is what ProjectX and ProjectY scale into.
            this.LayoutRoot.Clip = new RectangleGeometry { Rect = new Rect(0, 0, this.LayoutRoot.ActualWidth, this.LayoutRoot.ActualHeight) };
            this.PointCanvas.Width = this.LayoutRoot.ActualWidth;
            this.PointCanvas.Height = this.LayoutRoot.ActualHeight;
            this.UpdateData();
        }

        private void UpdateSeries(LineChartModel oldval, LineChartModel newval)
        {
            if (oldval != null)
                oldval.Changed -= this.Model_Changed;

            if (newval != null)
                newval.Changed += this.Model_Changed;

            this.InvalidateData();
        }

        private void Model_Changed(object sender, EventArgs e) => this.InvalidateData();

        /// <summary>
        /// Set while a redraw is queued. UpdateData clears it, so a burst of Changed events before
        /// the redraw runs yields only one redraw.
        /// </summary>
        private bool _bIsDataInvalid = false;
        private async void InvalidateData()
        {
            if (_bIsDataInvalid)
                return;

            _bIsDataInvalid = true;
            await CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Low, this.UpdateData);
        }

        private void UpdateData()
        {
            _bIsDataInvalid = false;

            this.PointCanvas.Children.Clear();
            if (this.Model == null)
                return;

            foreach (var series in this.Model.Series)
            {
                // The trimming below and the polylines, which join points in list order, both need
                // the points sorted by X.
                var xList = series.Data.OrderBy(x => x.X).ToList();

                //Remove Points outside the required range (start)
                var minIndex = 0;
                // Drops the points before the last one left of ActualMinX but keeps that one, so
                // the line reaches the left edge. Example: X 0, 1, 2, 3 with ActualMinX 1.5
                // removes only 0; if no point lies below ActualMinX, nothing is removed.
                for (var i = xList.Count - 1; i >= 0; i--)
                {
                    if (xList[i].X < this.Model.ActualMinX)
                    {
                        minIndex = i;
                        break;
                    }
                }
                xList.RemoveRange(0, minIndex);

                var maxIndex = xList.Count - 1;
                // Likewise keeps the first point right of ActualMaxX and drops everything after
                // it: X 1, 2, 3, 4 with ActualMaxX 2.5 keeps 1, 2, 3.
                for (var i = 0; i < xList.Count; i++)
                {
                    if (xList[i].X > this.Model.ActualMaxX)
                    {
                        maxIndex = i;
                        break;
                    }
                }
                var len = maxIndex + 1;
                if (len < xList.Count)
                    xList.RemoveRange(len, xList.Count - len);
                //Remove Points outside the required range (end)

                var points = new List<Point>();
                for (var index = 0; index < xList.Count; index++)
                {
                    var point = xList[index];
                    var x = this.Model.ProjectX(point.X, this.PointCanvas.Width);
                    // Canvas Y grows downward, so the projection is subtracted from the height to
                    // draw larger values higher.
                    var y = this.PointCanvas.Height - this.Model.ProjectY(point.Y, this.PointCanvas.Height);

                    points.Add(new Point(x, y));
                }

                if (points.Count == 0)
                    continue;

                //Polyline under the line to show fill color
                var polyline_undershade = new Polyline { StrokeLineJoin = PenLineJoin.Round };
                // The shade uses the series color at a quarter of its alpha.
                polyline_undershade.Fill = new SolidColorBrush(Color.FromArgb((byte)(series.Color.A * .25), series.Color.R, series.Color.G, series.Color.B));
                foreach (Point point in points)
                {
                    polyline_undershade.Points.Add(point);
                }
                // Dropping to the canvas bottom under the last point and then the first point
                // closes the shape, so the area beneath the line is filled.
                polyline_undershade.Points.Add(new Point(points[points.Count - 1].X, this.PointCanvas.Height));
                polyline_undershade.Points.Add(new Point(points[0].X, this.PointCanvas.Height));
                this.PointCanvas.Children.Add(polyline_undershade);



                //Polyline which shows the line of the series
                var polyline_front = new Polyline { StrokeLineJoin = PenLineJoin.Round };
                // It is added after the shade, so the line draws on top of it.
                polyline_front.Stroke = new SolidColorBrush(series.Color.ToColor());
                polyline_front.StrokeThickness = 5;
                foreach (Point point in points)
                {
                    polyline_front.Points.Add(point);
                }
                this.PointCanvas.Children.Add(polyline_front);
            }
        }
    }
}
