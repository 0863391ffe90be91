/*
 * Draws a line chart on an Android view from a list of X/Y rows, with a filled area under the line
 * and the min/max values shown as labels. OnSizeChanged and SetData both run DrawChart, which
 * builds the axis drawables and then the data drawables from the current width and height.
 * DrawData first calls CalculateMinMaxValues to set the ranges that every point is scaled against.
 * OnDraw only paints drawables that were already built, so a size change or a SetData call must
 * come before it. ChartViewData carries the rows and the axis titles, and each ChartViewDataRow
 * can replace its numbers with text labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;

namespace Weltador.Mobile.MWorkOrder.Screens.Graph
{
    public class ChartView : View
    {
        /// <summary>
        /// Left offset of the bounds that all chart drawables are drawn into, which leaves a strip
        /// on the left for the rotated Y labels.
        /// </summary>
        private const int GRAPH_START_X = 50;
        /// <summary>
        /// Pixels taken off the bottom of the drawable bounds, which leaves room for the X labels.
        /// The point scale factors in DrawData also use this value.
        /// </summary>
        private const int GRAPH_PADDING_END_Y = 50;
        /// <summary>
        /// Inset inside the chart's own w×h coordinate space, applied on every side of the plotting
        /// area.
        /// </summary>
        private const int GRAPH_PADDING = 20;

        private const int DATA_POINT_RADIUS = 5;

        //Data
        private ChartViewData _data;

        //Axis Drawables
        private ShapeDrawable _xGrid;
        private ShapeDrawable _yGrid;

        //Values
        private List<ShapeDrawable> _dataPoints;
        private ShapeDrawable _dataLine;
        private ShapeDrawable _fillUnderLine;

        /// <summary>
        /// Value ranges set by CalculateMinMaxValues. The Y range is widened by padding, so points
        /// do not touch the top or bottom edge.
        /// </summary>
        private double _minX, _minY, _maxX, _maxY;
        private int _viewHeight;
        private int _viewWidth;

        //Labels
        private string _minLabelX = null;
        private string _maxLabelX = null;
        private string _minLabelY = null;
        private string _maxLabelY = null;

        private Paint _dataPointPaint;
        private Paint _dataLinePaint;
        private Paint _underLinePaint;
        private Paint _textPaint;

        /// <summary>
        /// Only the paints are prepared here. The drawables need a size, so they are built in
        /// OnSizeChanged or SetData.
        /// </summary>
        public ChartView(Context context, ChartViewData data) : base(context)
        {
            _data = data;
            SetupPaint();
        }

        private void SetupPaint()
        {
            _dataPointPaint = new Paint(PaintFlags.AntiAlias);
            _dataPointPaint.Color = new Color(ContextCompat.GetColor(this.Context, Resource.Color.primary));
            _dataPointPaint.SetStyle(Paint.Style.FillAndStroke);
            _dataPointPaint.StrokeWidth = 3.0f;

            _dataLinePaint = new Paint(PaintFlags.AntiAlias);
            _dataLinePaint.Color = new Color(ContextCompat.GetColor(this.Context, Resource.Color.primary));
            _dataLinePaint.SetStyle(Paint.Style.Stroke);
            _dataLinePaint.StrokeWidth = 2.0f;

            _underLinePaint = new Paint(PaintFlags.AntiAlias);
            _underLinePaint.Color = new Color(ContextCompat.GetColor(this.Context, Resource.Color.primary_dark));
            _underLinePaint.SetStyle(Paint.Style.Fill);
            // About half opacity, so the fill under the line stays translucent.
            _underLinePaint.Alpha = 125;

            _textPaint = new Paint(PaintFlags.AntiAlias);
            _textPaint.SetStyle(Paint.Style.Fill);
            _textPaint.Color = Color.Black;
            _textPaint.TextSize = 20;
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            _viewWidth = w;
            _viewHeight = h;

            // Rebuilds every drawable for the new size, because all coordinates are in absolute
            // pixels.
            DrawChart(w, h);

            return;
        }

        private void PlotAxis(int w, int h)
        {
            Paint p = new Paint(PaintFlags.AntiAlias);
            p.SetARGB(255, 0, 0, 0);
            p.SetStyle(Paint.Style.Stroke);
            p.StrokeWidth = 4.0f;

            //xGrid Below
            Path lineXPath = new Path();
            lineXPath.MoveTo(GRAPH_PADDING, h - GRAPH_PADDING);
            lineXPath.LineTo(w - GRAPH_PADDING, h - GRAPH_PADDING);
            // PathShape treats the path as lying in a w×h space and scales it into the bounds set
            // below. All chart drawables share these bounds, so they line up with each other.
            _xGrid = new ShapeDrawable(new PathShape(lineXPath, w, h));
            _xGrid.Paint.Set(p);
            _xGrid.SetBounds(GRAPH_START_X, 0, w, h - GRAPH_PADDING_END_Y);

            //yGrid Below
            Path lineYPath = new Path();
            lineYPath.MoveTo(GRAPH_PADDING, GRAPH_PADDING);
            lineYPath.LineTo(GRAPH_PADDING, h - GRAPH_PADDING);
            _yGrid = new ShapeDrawable(new PathShape(lineYPath, w, h));
            _yGrid.Paint.Set(p);
            _yGrid.SetBounds(GRAPH_START_X, 0, w, h - GRAPH_PADDING_END_Y);

            return;
        }

        /// <summary>
        /// Sets the X/Y ranges and the four end labels. With no data, or with an empty row list, it
        /// falls back to the range 0..1 and uses the numbers themselves as labels.
        /// </summary>
        private void CalculateMinMaxValues()
        {
            //Min max (Values)
            if (_data != null && _data.Data.Any())
            {
                _minX = _data.Data.Min(row => row.ValueX);
                _maxX = _data.Data.Max(row => row.ValueX);

                _minY = _data.Data.Min(row => row.ValueY);
                _maxY = _data.Data.Max(row => row.ValueY);

                //Min Max (Labels)
                _minLabelX = _data.Data.OrderBy(row => row.ValueX).Select(row => string.IsNullOrEmpty(row.LabelX) ? row.ValueX.ToString() : row.LabelX).First();
                _maxLabelX = _data.Data.OrderByDescending(row => row.ValueX).Select(row => string.IsNullOrEmpty(row.LabelX) ? row.ValueX.ToString() : row.LabelX).First();

                _minLabelY = _data.Data.OrderBy(row => row.ValueY).Select(row => string.IsNullOrEmpty(row.LabelY) ? row.ValueY.ToString() : row.LabelY).First();
                _maxLabelY = _data.Data.OrderByDescending(row => row.ValueY).Select(row => string.IsNullOrEmpty(row.LabelY) ? row.ValueY.ToString() : row.LabelY).First();

                // With a single point or all equal Y values the range is zero, so padding is zero
                // and the proportional Y below is centred instead.
                double padding = (_maxY - _minY) / 10;
                // When the minimum is effectively zero (its magnitude is below the threshold), it
                // is not padded, so the axis still starts at zero. Otherwise the range grows by a
                // tenth on each side. For example, Y values 10..20 give a padding of 1 and a range
                // of 9..21.
                _minY = Math.Abs(_minY) < 1.1754943508222875e-38 ? _minY : _minY - padding;
                _maxY = _maxY + padding;
            }
            else
            {
                _minX = 0;
                _maxX = 1;

                _minY = 0;
                _maxY = 1;

                _minLabelX = _minX.ToString();
                _maxLabelX = _maxX.ToString();
                _minLabelY = _minY.ToString();
                _maxLabelY = _maxY.ToString();
            }
        }

        private void DrawData(int w, int h)
        {
            //Data
            if (_data != null)
            {
                CalculateMinMaxValues();

                //Create data and lines
                _dataPoints = new List<ShapeDrawable>();

                // The plotting area is the view minus GRAPH_PADDING on both sides. For example, a
                // 400×300 view gives 360×260.
                int graphHeight = h - (GRAPH_PADDING * 2);
                int graphWidth = w - (GRAPH_PADDING * 2);

                Path pathLine = new Path();
                bool firstPoint = false;

                //Scalation of the values
                float scaleX = (w - GRAPH_PADDING_END_Y) / (float) w;
                float scaleY = (h - GRAPH_PADDING_END_Y) / (float) h;

                foreach (ChartViewDataRow pVal in _data.Data)
                {
                    //Calculate x and y with the values and graphWidth and graphHeight
                    double x = _maxX > _minX ? (pVal.ValueX - _minX) / (_maxX - _minX) * graphWidth : graphWidth / 2.0;
                    double proportionalY = _maxY > _minY ? (pVal.ValueY - _minY) / (_maxY - _minY) : 0.5;
                    // Canvas Y grows downward, so the proportion is flipped. With a height of 260,
                    // a proportion of 0.5 gives y=130, and a value at the maximum sits at the top.
                    double y = graphHeight - proportionalY * graphHeight;

                    ShapeDrawable point = new ShapeDrawable(new OvalShape());
                    point.Paint.Set(_dataPointPaint);
                    point.SetBounds(
                        (int)((x - DATA_POINT_RADIUS + GRAPH_PADDING) * scaleX) + GRAPH_START_X,
                        (int)((y - DATA_POINT_RADIUS + GRAPH_PADDING) * scaleY),
                        (int)((x + DATA_POINT_RADIUS + GRAPH_PADDING) * scaleX) + GRAPH_START_X,
                        (int)((y + DATA_POINT_RADIUS + GRAPH_PADDING) * scaleY));
                    _dataPoints.Add(point);

                    //The first Move to then LineTo
                    if (firstPoint)
                    {
                        pathLine.LineTo((float)(x + GRAPH_PADDING), (float)(y + GRAPH_PADDING));
                    }
                    else
                    {
                        pathLine.MoveTo((float)(x + GRAPH_PADDING), (float)(y + GRAPH_PADDING));
                        firstPoint = true;
                    }
                }

                //Draw Line
                _dataLine = new ShapeDrawable(new PathShape(pathLine, w, h));
                _dataLine.Paint.Set(_dataLinePaint);
                _dataLine.SetBounds(
                        GRAPH_START_X,
                        0,
                        w,
                        h - GRAPH_PADDING_END_Y);

                // White space below the graph, to color it
                Path pathUnderLine = new Path(pathLine);
                if (_data.Data.Any())
                {
                    pathUnderLine.LineTo(graphWidth + GRAPH_PADDING, graphHeight + GRAPH_PADDING);
                    pathUnderLine.LineTo(GRAPH_PADDING, graphHeight + GRAPH_PADDING);
                }
                _fillUnderLine = new ShapeDrawable(new PathShape(pathUnderLine, w, h));
                _fillUnderLine.Paint.Set(_underLinePaint);
                _fillUnderLine.SetBounds(
                        GRAPH_START_X,
                        0,
                        w,
                        h - GRAPH_PADDING_END_Y);
            }

            return;
        }

        /// <summary>
        /// The axes are built before the data. Both use the same w and h, so all drawables share
        /// one coordinate mapping.
        /// </summary>
        private void DrawChart(int w, int h)
        {
            PlotAxis(w, h);
            DrawData(w, h);

            return;
        }

        /// <summary>
        /// Assumes the axis drawables already exist, which OnSizeChanged or SetData guarantees.
        /// Paint order puts the labels and axes first, then the fill, then the line, and the points
        /// last so they sit on top.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            //Axis
            _xGrid.Draw(canvas);
            _yGrid.Draw(canvas);

            //Labels
            if (_data != null)
            {
                // fm is the height of one text line. The axis title sits one line above the
                // bottom, and the min/max X labels sit one line above that.
                var fm = _textPaint.Descent() - _textPaint.Ascent();
                float xLabelY = _viewHeight - fm;
                float minMaxLabelY = xLabelY - fm;
                // One twelfth of the axis bounds height, used to pull the min/max Y labels in from
                // the ends of the Y axis.
                int distYBetweenMarks = _xGrid.Bounds.Height() / 12;

                if (_data.LabelX != null)
                {
                    int x = _viewWidth / 2;

                    // One Paint is shared by all labels, so each block sets its own alignment
                    // before drawing.
                    _textPaint.TextAlign = Paint.Align.Center;
                    canvas.DrawText(_data.LabelX, x, xLabelY, _textPaint);
                }

                if (_minLabelX != null)
                {
                    _textPaint.TextAlign = Paint.Align.Left;
                    canvas.DrawText(_minLabelX, GRAPH_START_X + GRAPH_PADDING, minMaxLabelY, _textPaint);
                }

                if (_maxLabelX != null)
                {
                    _textPaint.TextAlign = Paint.Align.Right;
                    canvas.DrawText(_maxLabelX, _viewWidth - GRAPH_PADDING, minMaxLabelY, _textPaint);
                }

                if (_data.LabelY != null)
                {
                    int y = (int) ((_viewHeight) / 2 - (_textPaint.Descent() + _textPaint.Ascent() / 2));

                    _textPaint.TextAlign = Paint.Align.Center;
                    // Rotates by -90° around the text anchor so the Y labels read from bottom to
                    // top. Save and Restore keep the rotation from affecting any later drawing.
                    canvas.Save();
                    canvas.Rotate(-90, GRAPH_START_X - GRAPH_PADDING, y);
                    canvas.DrawText(_data.LabelY, GRAPH_START_X - GRAPH_PADDING, y, _textPaint);
                    canvas.Restore();
                }
            
                if (_minLabelY != null)
                {
                    _textPaint.TextAlign = Paint.Align.Center;
                    int marginBetweenBarAndY = _viewHeight - GRAPH_PADDING - GRAPH_PADDING_END_Y;
                    canvas.Save();
                    canvas.Rotate(-90, GRAPH_START_X - GRAPH_PADDING + fm, marginBetweenBarAndY - distYBetweenMarks);
                    canvas.DrawText(_minLabelY, GRAPH_START_X - GRAPH_PADDING + fm, marginBetweenBarAndY - distYBetweenMarks, _textPaint);
                    canvas.Restore();
                }

                if (_maxLabelY != null)
                {
                    _textPaint.TextAlign = Paint.Align.Center;
                    canvas.Save();
                    canvas.Rotate(-90, GRAPH_START_X - GRAPH_PADDING + fm, GRAPH_PADDING + distYBetweenMarks);
                    canvas.DrawText(_maxLabelY, GRAPH_START_X - GRAPH_PADDING + fm, GRAPH_PADDING + distYBetweenMarks, _textPaint);
                    canvas.Restore();
                }
            }

            //Data
            if (_fillUnderLine != null)
            {
                _fillUnderLine.Draw(canvas);
            }

            if(_dataLine != null)
            {
                _dataLine.Draw(canvas);
            }

            if (_dataPoints != null)
            {
                foreach (ShapeDrawable circle in _dataPoints)
                {
                    circle.Draw(canvas);
                }
            }

            return;
        }

        /// <summary>
        /// Rebuilds the drawables at the view's current size, and Invalidate then schedules OnDraw
        /// to show them.
        /// </summary>
        public void SetData(ChartViewData data)
        {
            _data = data;
            DrawChart(this.Width, this.Height);
            Invalidate();
        }
    }

    public class ChartViewData
    {
        /// <summary>
        /// Axis titles, drawn only when not null.
        /// </summary>
        public string LabelX { get; set; }
        public string LabelY { get; set; }
        /// <summary>
        /// Rows are plotted and joined in enumeration order. The sequence is enumerated several
        /// times, once for each Min, Max and OrderBy call.
        /// </summary>
        public IEnumerable<ChartViewDataRow> Data { get; set; }
    }

    public class ChartViewDataRow
    {
        public ChartViewDataRow()
        {

        }

        public double ValueX { get; set; }
        public double ValueY { get; set; }

        /// <summary>
        /// When set and non-empty, these replace the number shown if this row supplies the minimum
        /// or maximum on that axis.
        /// </summary>
        public string LabelX { get; set; }
        public string LabelY { get; set; }
    }
}
