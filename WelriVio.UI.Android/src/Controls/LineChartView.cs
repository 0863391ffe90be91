/*
 * Draws a line chart of a LineChartModel as an Android view and lets the user scrub along it by
 * touch to highlight the nearest data points. When the model or the view size changes, DrawChart
 * runs SetupData and then PlotAxis to build pixel-space path drawables and cache each point's
 * screen position in _chartPoints. OnDraw then paints axes, labels, grid lines, series lines, the
 * indicator line, markers and tooltip boxes from that cached state and from
 * _viewWidth/_viewHeight. Touch events pick points from _chartPoints by screen X, store them in
 * Model.PointsToHighlight and redraw.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content;
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.UI.Charts;
using WelriVio.Utility;
using Resource = WelriVio.UI.Resource;
using PointF = Android.Graphics.PointF;

namespace WelriVio.UI.Controls;

public class LineChartView : View
{
    /// <summary>
    /// Left edge of the plot area in pixels, set in SetupData from the width of the Y labels;
    /// PlotAxis, the draw methods and the touch math all depend on it, so SetupData must run first.
    /// </summary>
    private int _graphStartX;

    /// <summary>
    /// Space kept free at the bottom for the X-axis title and date labels; every plot drawable's
    /// bounds end at height minus this.
    /// </summary>
    private const int GRAPH_PADDING_END_Y = 84;
    private const int GRAPH_PADDING = 20;
    private const int DATA_POINT_RADIUS = 8;
    private const int LINE_WIDTH = 4;
    /// <summary>
    /// A move must be at least this far horizontally from the Down position before the highlight is
    /// recomputed.
    /// </summary>
    private const float TOUCH_TOLERANCE = 4;
    /// <summary>
    /// Position of the last Down event; _mX and _mY are never updated on Move, so direction and
    /// tolerance checks are measured from where the gesture started.
    /// </summary>
    private float _mX, _mY;

    private const int TEXT_SIZE = 24;
    private ShapeDrawable _xAxis;
    private ShapeDrawable _yAxis;

    /// <summary>
    /// Points from all non-empty series, in series order and then X order, each carrying its cached
    /// screen position.
    /// </summary>
    private List<LineChartLinePoint> _chartPoints;
    private List<ShapeDrawable> _seriesLines;
    /// <summary>
    /// The points currently marked; when several are marked, the last one in the list places the
    /// vertical indicator line.
    /// </summary>
    private List<LineChartLinePoint> _highlightedChartPoints;

    private int _viewHeight;
    private int _viewWidth;

    private Paint _textPaint;
    private Paint _graphLinePaint;
    private Paint _pointLinePaint;
    private Paint _labelTextPaint;
    private Paint _labelRectPaint;

    private LineChartModel _model;
    public LineChartModel Model
    {
        get { return _model; }
        set
        {
            // Only a new reference triggers a rebuild; changing the assigned model's contents in
            // place does not.
            if (_model != value)
            {
                _model = value;
                OnModelChanged();
            }
        }
    }

    public LineChartView(Context context) : base(context)
    {
        _seriesLines = new List<ShapeDrawable>();
        SetupPaint();
    }

    private void OnModelChanged()
    {
        _highlightedChartPoints = new List<LineChartLinePoint>();
        RequestLayout();
        Invalidate();
        // Rebuilds with the current Width and Height, which are still zero if the view has not
        // been laid out yet; OnSizeChanged rebuilds again once a real size is known.
        DrawChart(Width, Height);
    }

    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
        base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

        // base.OnMeasure has already set a measured size, so returning here keeps the default
        // measurement.
        if (Model == null)
        {
            return;
        }

        if (Model.IsFullscreen)
        {
            // The sizes are taken from the measure specs, without the mode bits.
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
            return;
        }

        // The width always comes from the measure spec, and the height is a fraction of the
        // display height.
        var size = new Point();
        Display.GetSize(size);

        if (DeviceInfo.Orientation == Utility.Orientation.Portrait)
        {
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), (int)(size.Y * 0.5));
            return;
        }

        int widthMeasurement;
        // The value computed here is the measured height. For example, in landscape on a display
        // 1080 pixels tall, "large" gives 810 and an unknown value falls back to 540.
        switch (Model.ChartHeight)
        {
            case "small":
                widthMeasurement = (int)(size.Y * 0.25);
                break;
            case "medium":
                widthMeasurement = (int)(size.Y * 0.5);
                break;
            case "large":
                widthMeasurement = (int)(size.Y * 0.75);
                break;
            default:
                widthMeasurement = (int)(size.Y * 0.5);
                break;
        }

        SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), widthMeasurement);
    }

    private void SetupPaint()
    {
        _textPaint = new Paint(PaintFlags.AntiAlias)
        {
            Color = Color.Black,
            TextSize = TEXT_SIZE

        };
        _textPaint.SetStyle(Paint.Style.Fill);

        _graphLinePaint = new Paint(PaintFlags.AntiAlias)
        {
            Color = new Color(ContextCompat.GetColor(Context, Resource.Color.WeltadorGrayMedium)),
            StrokeWidth = 2,
        };
        _graphLinePaint.SetStyle(Paint.Style.Stroke);

        _pointLinePaint = new Paint(PaintFlags.AntiAlias)
        {
            Color = new Color(ContextCompat.GetColor(Context, Resource.Color.WeltadorBlack)),
            StrokeWidth = 4,
        };
        _pointLinePaint.SetStyle(Paint.Style.Stroke);

        _labelTextPaint = new Paint(PaintFlags.AntiAlias)
        {
            Color = new Color(ContextCompat.GetColor(Context, Resource.Color.WeltadorWhite)),
            TextSize = TEXT_SIZE,
            TextAlign = Paint.Align.Center,
        };
        _labelTextPaint.SetStyle(Paint.Style.Fill);

        _labelTextPaint.SetTypeface(Android.Graphics.Typeface.DefaultBold);

        // An alpha of 122 out of 255 makes the tooltip backdrop roughly half transparent.
        _labelRectPaint = new Paint(PaintFlags.AntiAlias)
        {
            Color = new Color(ContextCompat.GetColor(Context, Resource.Color.WeltadorBlack)),
            Alpha = 122
        };
        _labelRectPaint.SetStyle(Paint.Style.Fill);
    }

    /// <summary>
    /// Both paths are built in a full width×height space and then fitted by PathShape into the
    /// bounds box, which scales them into the plot area to the right of _graphStartX and above
    /// GRAPH_PADDING_END_Y.
    /// </summary>
    private void PlotAxis(int width, int height)
    {
        var xAxis = new Path();

        xAxis.MoveTo(GRAPH_PADDING, height - GRAPH_PADDING);
        xAxis.LineTo(width - GRAPH_PADDING, height - GRAPH_PADDING);

        _xAxis = new ShapeDrawable(new PathShape(xAxis, width, height));
        _xAxis.Paint.Set(_graphLinePaint);
        _xAxis.SetBounds(_graphStartX, 0, width, height - GRAPH_PADDING_END_Y);

        var yAxis = new Path();

        yAxis.MoveTo(GRAPH_PADDING, GRAPH_PADDING);
        yAxis.LineTo(GRAPH_PADDING, height - GRAPH_PADDING);

        _yAxis = new ShapeDrawable(new PathShape(yAxis, width, height));
        _yAxis.Paint.Set(_graphLinePaint);
        _yAxis.SetBounds(_graphStartX, 0, width, height - GRAPH_PADDING_END_Y);
    }

    /// <summary>
    /// Projects each series into pixel space, builds one polyline drawable per series, records each
    /// point's marker position, and restores highlights from Model.PointsToHighlight.
    /// </summary>
    private void SetupData(int width, int height)
    {
        _chartPoints = new List<LineChartLinePoint>();
        _seriesLines = new List<ShapeDrawable>();
        _highlightedChartPoints = new List<LineChartLinePoint>();

        // Measures two labels near the top of the Y range and keeps the wider one, then adds three
        // text sizes as margin.
        _graphStartX = Math.Max((int)_labelTextPaint.MeasureText(ChartHelper.ConvertToLabel(Model.ActualMaxY, Model.ActualMaxY)),
            (int)_labelTextPaint.MeasureText(ChartHelper.ConvertToLabel(Model.ActualMaxY - 0.5, Model.ActualMaxY))) + (TEXT_SIZE * 3);

        // Subtracting 40, twice GRAPH_PADDING, leaves room for the padding added to every path
        // coordinate.
        var innerHeight = height - 40;
        var innerWidth = width - 40;

        // These are the same scale factors that the bounds later apply to the paths. With width
        // 1000 and _graphStartX 150, graphStart is 0.85; with height 600, graphHeight is 516/600 =
        // 0.86.
        float graphStart = (width - (float)_graphStartX) / width;
        float graphHeight = (height - (float)GRAPH_PADDING_END_Y) / height;

        foreach (var series in Model.Series)
        {
            if (series.Data.ToList().Count != 0)
            {
                var orderedEnum = series.Data.OrderBy(x => x.X);
                var orderedList = orderedEnum.ToList();  

                var path = new Path();

                var setupStart = false;

                for (int i = 0; i < orderedList.Count; i++)
                {
                    var point = orderedList[i];

                    var pointX = Model.ProjectX(point.X, innerWidth);

                    // Subtracting from innerHeight inverts the projected value, because canvas y
                    // grows downward.
                    var pointY = innerHeight - Model.ProjectY(point.Y, innerHeight);

                    // Applies by hand the same scale and offset the drawable bounds apply, shifted
                    // back by the marker radius so that XPosition is the marker's corner. With
                    // pointX 400 and the numbers above: (400 − 8 + 20) × 0.85 = 350.2, truncated
                    // to 350, plus 150 gives 500.
                    var xTrunc = (int)((pointX - DATA_POINT_RADIUS + GRAPH_PADDING) * graphStart) + _graphStartX;
                    var yTrunc = (int)((pointY - DATA_POINT_RADIUS + GRAPH_PADDING) * graphHeight);

                    point.XPosition = xTrunc;
                    point.YPosition = yTrunc;
                    point.SeriesName = series.Name;
                    point.Color = series.Color;

                    _chartPoints.Add(point);

                    // The first point starts the path and every later point extends it, so each
                    // series is one connected polyline in X order.
                    if (!setupStart)
                    {
                        path.MoveTo((float)pointX + GRAPH_PADDING, (float)pointY + GRAPH_PADDING);
                        setupStart = true;
                    }
                    else
                    {
                        //Instead of filling in disconnected areas due to missing data with default LineChartPoints
                        //These connect to the point that is furthest right in time.
                        path.LineTo((float)pointX + GRAPH_PADDING, (float)pointY + GRAPH_PADDING);
                    }
                }

                // This is called once per series over that series' points only.
                CheckForHighlightedPoints(orderedList);

                // Uses the same bounds as the axes so the line lines up with the cached point
                // positions.
                var line = new ShapeDrawable(new PathShape(path, width, height));
                line.Paint.Set(GetLinePaint(series.Color));
                line.SetBounds(_graphStartX, 0, width, height - GRAPH_PADDING_END_Y);
                _seriesLines.Add(line);
            }
        }
    }

    /// <summary>
    /// Adds one entry for each pair of matching chart point and highlight point, matching by X and
    /// Y value, so a point listed twice in PointsToHighlight is added twice.
    /// </summary>
    private void CheckForHighlightedPoints(List<LineChartLinePoint> chartPoints)
    {
        if (Model.PointsToHighlight != null && Model.PointsToHighlight.Count > 0)
        {
            foreach (var chartPoint in chartPoints)
            {
                foreach (var highlightPoint in Model.PointsToHighlight)
                {
                    // YPosition is set in SetupData before this runs; points whose position is at
                    // or above the top edge are never highlighted.
                    if (chartPoint.X == highlightPoint.X && chartPoint.Y == highlightPoint.Y && chartPoint.YPosition > 0)
                    {
                        _highlightedChartPoints.Add(chartPoint);
                    }
                }
            }
        }
    }

    public override bool OnTouchEvent(MotionEvent e)
    {
        //Ensures that this view does not disturb vertical scrolling gestures from parent carousel
        var dx = Math.Abs(e.GetX() - _mX);
        var dy = Math.Abs(e.GetY() - _mY);
        // Once the gesture is more vertical than horizontal, the event is consumed without
        // blocking the parent, so the parent can still take over vertical scrolling.
        if (e.Action != MotionEventActions.Down && dx < dy)
        {
            return true;
        }

        // Stops the parent from intercepting while the gesture stays horizontal or has just
        // started.
        Parent.RequestDisallowInterceptTouchEvent(true);

        // Up and Cancel events need no handling; the last highlight stays in place.
        switch (e.Action)
        {
            case MotionEventActions.Down:
                TouchStart(e.GetX(), e.GetY());
                break;
            case MotionEventActions.Move:
                TouchMove(e.GetX());
                break;
        }

        return true;
    }

    /// <summary>
    /// A Down event highlights the nearest points right away, without waiting for movement.
    /// </summary>
    private void TouchStart(float x, float y)
    {
        _mX = x;
        _mY = y;

        UpdatePoints(x);
    }

    private void TouchMove(float x)
    {
        if (Math.Abs(x - _mX) >= TOUCH_TOLERANCE)
        {
            UpdatePoints(x);
        }
    }

    /// <summary>
    /// Selects every point whose marker centre is closest to touch x across all series. Equal
    /// distances are all kept: with touch x at 305 and centres at 300 and 310, both points are
    /// highlighted.
    /// </summary>
    private void UpdatePoints(float x)
    {
        if (_chartPoints == null || _chartPoints.Count == 0)
        {
            return;
        }

        // Find which points are nearest to x
        var highlightedPoints = new List<LineChartLinePoint>();
        var lastDiff = int.MaxValue;

        for (int i = 0; i < _chartPoints.Count; i++)
        {
            var curr = _chartPoints[i];
            var currXPos = curr.XPosition + DATA_POINT_RADIUS;
            var diff = (int)x - currXPos;
            // lastDiff starts at int.MaxValue, so the first point always becomes the first
            // candidate.
            if (Math.Abs(diff) < Math.Abs(lastDiff))
            {
                lastDiff = diff;
                highlightedPoints = new List<LineChartLinePoint> { curr };
            }
            else if (Math.Abs(diff) == Math.Abs(lastDiff))
            {
                highlightedPoints.Add(curr);
            }
        }

        // Writing the selection back to the model lets SetupData restore it after a size change.
        if (highlightedPoints != _highlightedChartPoints) 
        {
            Model.PointsToHighlight = highlightedPoints;
            _highlightedChartPoints = highlightedPoints;
            Invalidate();
        }
    }

    /// <summary>
    /// UmaColor's A, R, G and B channels map straight onto an anti-aliased stroke of LINE_WIDTH.
    /// </summary>
    private Paint GetLinePaint(UmaColor color)
    {
        var paint = new Paint(PaintFlags.AntiAlias);
        paint.SetARGB(color.A, color.R, color.G, color.B);
        paint.SetStyle(Paint.Style.Stroke);
        paint.StrokeWidth = LINE_WIDTH;
        return paint;
    }

    /// <summary>
    /// SetupData must come before PlotAxis because PlotAxis uses the _graphStartX that SetupData
    /// computes.
    /// </summary>
    private void DrawChart(int width, int height)
    {
        if (Model != null)
        {
            SetupData(width, height);
            PlotAxis(width, height);
        }
    }

    protected override void OnSizeChanged(int width, int height, int oldWidth, int oldHeight)
    {
        // The draw methods read these cached sizes, not Width and Height.
        _viewWidth = width;
        _viewHeight = height;

        // The paths and cached positions are in pixels for one size, so every resize rebuilds
        // them.
        DrawChart(width, height);
    }

    private void DrawAxisToCanvas(Canvas canvas)
    {
        if (_xAxis != null && _yAxis != null)
        {
            _xAxis.Draw(canvas);
            _yAxis.Draw(canvas);
        }
    }

    /// <summary>
    /// Later steps paint over earlier ones: grid and axes first, then series lines, the indicator
    /// line and markers, with tooltip boxes on top.
    /// </summary>
    protected override void OnDraw(Canvas canvas)
    {
        if (Model == null || Model.Series.Count == 0)
        {
            return;
        }

        DrawAxisToCanvas(canvas);
        DrawXAxisLabelsToCanvas(canvas);
        DrawYAxisLabelsToCanvas(canvas);
        DrawDataLinesToCanvas(canvas);
        DrawCurrentPointLineToCanvas(canvas);
        DrawHighlightedPointsToCanvas(canvas);
        DrawLabelToCanvas(canvas);
    }

    private void DrawYAxisLabelsToCanvas(Canvas canvas)
    {
        DrawYAxisTicksToCanvas(canvas);
        // Computes the baseline height, near the vertical middle, around which the Y-axis title is
        // rotated.
        var xText = (int)(_viewHeight / 2 - GRAPH_PADDING - (_textPaint.Descent() + _textPaint.Ascent() / 2));

        _textPaint.TextAlign = Paint.Align.Center;
        canvas.Save();
        // Rotating −90° about the text anchor makes the title read from bottom to top; Save and
        // Restore keep the rotation from affecting later drawing.
        canvas.Rotate(-90, 30, xText);
        canvas.DrawText(Model.AxisLabels.Y, 30, xText + TEXT_SIZE / 2, _textPaint);
        canvas.Restore();
    }

    /// <summary>
    /// The tick labels are drawn with whatever alignment _textPaint was left with, which in
    /// OnDraw's order is Right, set by DrawXAxisLabelsToCanvas; this makes the labels end at
    /// _graphStartX.
    /// </summary>
    private void DrawYAxisTicksToCanvas(Canvas canvas)
    {
        var graphHeight = (_viewHeight - (float)GRAPH_PADDING_END_Y) / _viewHeight;

        // Vertical extent used for projecting tick values, matching the plot height with the 40
        // pixels of padding added back.
        var maxY = (double)_viewHeight - GRAPH_PADDING_END_Y + 40 - 0.5;
        double aFewPixels = 28;

        // Allows about one grid line per 28 pixels, scaled by 0.6. With _viewHeight 600, maxY is
        // 555.5, 555.5 / 28 rounds up to 20, and the limit is 12.
        double maxGridLines = Math.Ceiling(maxY / aFewPixels) * 0.6;
        var axisScaler = new AxisScaler(Model.ActualMinY, Model.ActualMaxY, maxGridLines);

        var startScaler = axisScaler.NiceMin;
        var firstLine = true;

        // Steps from NiceMin by TickSpacing; the relative 1e-5 tolerance keeps the tick at NiceMax
        // when floating-point steps land just past it.
        while (axisScaler.NiceMax - startScaler > 0 || Math.Abs(axisScaler.NiceMax - startScaler) <= Math.Abs(axisScaler.NiceMax * 1e-5))
        {
            // Computed before startScaler advances, so the label and its grid line share one
            // height, scaled by the same graphHeight as the data points.
            float ySpaceOnAxis = (float)((maxY - Model.ProjectY(startScaler, maxY) + GRAPH_PADDING + 1) * graphHeight);
            canvas.DrawText(ChartHelper.ConvertToLabel(startScaler, Model.ActualMaxY), _graphStartX, ySpaceOnAxis + TEXT_SIZE / 2f - 2, _textPaint);
            startScaler += axisScaler.TickSpacing;
            // The lowest tick gets a label but no grid line.
            if (firstLine)
            {
                firstLine = false;
            } else
            {
                var path = new Path();

                path.MoveTo(_graphStartX, ySpaceOnAxis);
                path.LineTo(_viewWidth - GRAPH_PADDING, ySpaceOnAxis);

                var lineShape = new ShapeDrawable(new PathShape(path, _viewWidth, _viewHeight));
                lineShape.Paint.Set(_graphLinePaint);

                // Fits the line into the box from GRAPH_PADDING to the full view size, scaling it
                // horizontally by (width − 20) / width.
                lineShape.SetBounds(GRAPH_PADDING, 0, _viewWidth, _viewHeight);
                lineShape.Draw(canvas);
            }
        }
    }

    private void DrawXAxisLabelsToCanvas(Canvas canvas)
    {
        // Line height, descent minus the negative ascent; the title sits one line above the bottom
        // and the date labels one line above that.
        var yText = _textPaint.Descent() - _textPaint.Ascent();
        var upAxis = _viewHeight - yText;
        var labelText = upAxis - yText;

        // Centre of the plot area, which starts at _graphStartX rather than at 0.
        var middle = (_viewWidth + _graphStartX) / 2;

        _textPaint.TextAlign = Paint.Align.Center;
        canvas.DrawText(Model.AxisLabels.X, middle, upAxis, _textPaint);

        _textPaint.TextAlign = Paint.Align.Left;
        // The minimum date is left-aligned at the plot's start and the maximum is right-aligned at
        // its end, both with ActualMinX and ActualMaxX formatted in the current culture.
        canvas.DrawText(Model.ActualMinX.ToShortDateString(), _graphStartX + GRAPH_PADDING, labelText, _textPaint);

        _textPaint.TextAlign = Paint.Align.Right;
        canvas.DrawText(Model.ActualMaxX.ToShortDateString(), _viewWidth - GRAPH_PADDING, labelText, _textPaint);
    }

    private void DrawDataLinesToCanvas(Canvas canvas)
    {
        if (_seriesLines.Count > 0)
        {
            foreach (var line in _seriesLines)
            {
                line.Draw(canvas);
            }
        }
    }

    private void DrawHighlightedPointsToCanvas(Canvas canvas)
    {
        if (_highlightedChartPoints != null && _highlightedChartPoints.Count > 0)
        {
            var pointPaint = new Paint(PaintFlags.AntiAlias);
            pointPaint.SetStyle(Paint.Style.FillAndStroke);
            // With FillAndStroke, a stroke as wide as the radius makes each marker look wider than
            // DATA_POINT_RADIUS.
            pointPaint.StrokeWidth = DATA_POINT_RADIUS;

            foreach (var point in _highlightedChartPoints) 
            {
                DrawHighlightedPoint(canvas, point, pointPaint);
            }
        }
    }

    private void DrawHighlightedPoint(Canvas canvas, LineChartLinePoint point, Paint paint)
    {
        // The Color constructor takes red, green, blue, then alpha, so the arguments are reordered
        // from UmaColor's ARGB.
        paint.Color = new Color(point.Color.R, point.Color.G, point.Color.B, point.Color.A);
        canvas.DrawCircle(point.XPosition + DATA_POINT_RADIUS, point.YPosition + DATA_POINT_RADIUS - 2, DATA_POINT_RADIUS, paint);
    }

    private void DrawCurrentPointLineToCanvas(Canvas canvas)
    {
        if (_highlightedChartPoints != null && _highlightedChartPoints.Count > 0)
        {
            // Only the last highlighted point gets the line, so tied points share one indicator.
            var startX = _highlightedChartPoints[_highlightedChartPoints.Count - 1].XPosition + DATA_POINT_RADIUS;
            var endX = startX;
            var startY = _highlightedChartPoints[_highlightedChartPoints.Count - 1].YPosition + DATA_POINT_RADIUS;
            // Ends at the bottom of the plot area, a little past the x axis.
            var endY = _viewHeight - GRAPH_PADDING_END_Y - GRAPH_PADDING + LINE_WIDTH;

            canvas.DrawLine(startX, startY, endX, endY, _pointLinePaint);
        }
    }

    private void DrawLabelToCanvas(Canvas canvas)
    {
        if (_highlightedChartPoints != null && _highlightedChartPoints.Count > 0)
        {
            foreach (var point in _highlightedChartPoints)
            {
                // Splits X's text on spaces into a date part and a time part; the text must
                // contain a space because index 1 is read.
                var dateSplit = point.X.ToString().Split(' ');
                var value = $"{point.SeriesName}\n{dateSplit[0]}\n{dateSplit[1]}\nValue: {point.Y}";
                var valueSplit = value.Split('\n');

                var xPosition = point.XPosition;
                var yPosition = point.YPosition;

                var rectHeight = _labelTextPaint.Descent() - _labelTextPaint.Ascent();
                // Half of the widest of the name, date and value lines; the time line is not
                // measured.
                var rectWidth = Math.Max(_labelTextPaint.MeasureText(dateSplit[0]), _labelTextPaint.MeasureText(point.SeriesName)) / 2;
                rectWidth = Math.Max(rectWidth, _labelTextPaint.MeasureText($"Value: {point.Y}") / 2);
                // Half the height of three lines, used to offset the box from the point.
                var halfRect = (rectHeight * 3) / 2;
                var spacing = 12;

                // Points right of roughly the middle of the plot get the box on their left, others
                // on their right. With _viewWidth 1000 and _graphStartX 150 the threshold is 630,
                // so a point at 200 places xPos at 200 + rectWidth + 36.
                var xPos = xPosition > ((_viewWidth / 2) + _graphStartX - GRAPH_PADDING) ? xPosition - rectWidth - spacing :
                    xPosition + rectWidth + (spacing * 3);
                // Points in the lower part of the plot get the box above them and others below, so
                // the box stays inside the view.
                var yPos = yPosition > ((_viewHeight / 2) + GRAPH_PADDING - GRAPH_PADDING_END_Y) ? yPosition - halfRect - (spacing * valueSplit.Length) - spacing :
                    yPosition + halfRect + spacing;

                // The rectangle spans the centred text column plus spacing, from just above the
                // first baseline to the last line.
                canvas.DrawRect(xPos - rectWidth - spacing, yPos - halfRect + spacing, xPos + rectWidth + spacing, yPos + (rectHeight * valueSplit.Length) - spacing, _labelRectPaint);

                // _labelTextPaint is centre-aligned, so each line is centred on xPos, and each
                // baseline moves down by one line height.
                foreach (var text in valueSplit)
                {
                    canvas.DrawText(text, xPos, yPos, _labelTextPaint);
                    yPos += rectHeight;
                }
            }
        }
    }
}
