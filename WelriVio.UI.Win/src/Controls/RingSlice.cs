/*
 * Draws a ring sector as a Path: a change to any of the four dependency properties rebuilds the
 * whole geometry, and UpdateGeometry traces one closed figure along the outer arc, in to the inner
 * radius and back along the inner arc. PointAt places points around the centre (Radius, Radius),
 * so the slice fits a square of side 2 × Radius.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// A slice of a ring between two angles (degrees clockwise from the top), drawn between
    /// InnerRadius and Radius around the point (Radius, Radius).
    /// </summary>
    public class RingSlice : Path
    {
        /// <summary>
        /// All four properties share this callback, so setting them one after another rebuilds the
        /// geometry each time; Data stays unset until one of them differs from its default of 0.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register(nameof(StartAngle), typeof(double), typeof(RingSlice), new PropertyMetadata(0d, OnGeometryChanged));

        public static readonly DependencyProperty EndAngleProperty =
            DependencyProperty.Register(nameof(EndAngle), typeof(double), typeof(RingSlice), new PropertyMetadata(0d, OnGeometryChanged));

        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register(nameof(Radius), typeof(double), typeof(RingSlice), new PropertyMetadata(0d, OnGeometryChanged));

        public static readonly DependencyProperty InnerRadiusProperty =
            DependencyProperty.Register(nameof(InnerRadius), typeof(double), typeof(RingSlice), new PropertyMetadata(0d, OnGeometryChanged));

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        public double InnerRadius
        {
            get { return (double)GetValue(InnerRadiusProperty); }
            set { SetValue(InnerRadiusProperty, value); }
        }

        private static void OnGeometryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RingSlice)d).UpdateGeometry();
        }

        private void UpdateGeometry()
        {
            // A sweep over 180 degrees needs the large-arc flag on both arcs; e.g. 0 to 270 gives
            // 270, so the arcs take the long way round.
            var sweep = EndAngle - StartAngle;
            // Worked: Radius 50, InnerRadius 30, 0 to 90 degrees starts at (50, 0), arcs clockwise
            // to (100, 50), goes in to (80, 50) and arcs counterclockwise back to (50, 20);
            // IsClosed joins that point to the start.
            var figure = new PathFigure { IsClosed = true, StartPoint = PointAt(StartAngle, Radius) };
            figure.Segments.Add(new ArcSegment { Point = PointAt(EndAngle, Radius), Size = new Size(Radius, Radius), IsLargeArc = sweep > 180, SweepDirection = SweepDirection.Clockwise });
            figure.Segments.Add(new LineSegment { Point = PointAt(EndAngle, InnerRadius) });
            figure.Segments.Add(new ArcSegment { Point = PointAt(StartAngle, InnerRadius), Size = new Size(InnerRadius, InnerRadius), IsLargeArc = sweep > 180, SweepDirection = SweepDirection.Counterclockwise });
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            Data = geometry;
        }

        private Point PointAt(double angle, double radius)
        {
            // y is subtracted because screen y grows downward: angle 0 lands at the top and 90 at
            // the right, so rising angles go clockwise.
            var radians = angle * Math.PI / 180;
            return new Point(Radius + radius * Math.Sin(radians), Radius - radius * Math.Cos(radians));
        }
    }
}
