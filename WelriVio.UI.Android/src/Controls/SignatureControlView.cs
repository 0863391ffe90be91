/*
 * Records finger strokes. Every touch point is added to _points, which SigData returns, and each
 * Move or Up draws a line from the previous point onto an off-screen bitmap. OnDraw copies that
 * bitmap to the screen. The bitmap comes from OnSizeChanged, from the first stroke when none
 * exists yet, from Clear, or from a caller setting CanvasBitmap.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// A pad to sign on: the strokes drawn with the finger go onto CanvasBitmap.
    /// </summary>
    public class SignatureControlView : View
    {
        private readonly List<PointF> _points = new List<PointF>();
        /// <summary>
        /// The stroke width is 4 pixels, not scaled for screen density.
        /// </summary>
        private readonly Paint _paint = new Paint { Color = Color.Black, StrokeWidth = 4, AntiAlias = true };
        private Bitmap _canvasBitmap;
        private Canvas _canvas;
        private PointF _lastPoint;

        public SignatureControlView(Context context) : base(context)
        {
            _paint.SetStyle(Paint.Style.Stroke);
        }

        /// <summary>
        /// The signature drawn so far; set it to start from an earlier signature.
        /// </summary>
        public Bitmap CanvasBitmap
        {
            get => _canvasBitmap;
            set
            {
                // A mutable ARGB copy is made so the Canvas can draw on it; the caller's bitmap is
                // left unchanged. Null clears both the bitmap and the canvas.
                _canvasBitmap = value?.Copy(Bitmap.Config.Argb8888, true);
                _canvas = _canvasBitmap == null ? null : new Canvas(_canvasBitmap);
            }
        }

        /// <summary>
        /// The points of the strokes drawn since the pad was last cleared.
        /// </summary>
        public PointF[] SigData => _points.ToArray();

        public void Clear()
        {
            _points.Clear();
            _lastPoint = null;
            // Clear makes a new blank bitmap the size of the view, or null before layout; the
            // first stroke then creates one.
            CanvasBitmap = Width > 0 && Height > 0 ? Bitmap.CreateBitmap(Width, Height, Bitmap.Config.Argb8888) : null;
            Invalidate();
        }

        /// <summary>
        /// Ends the stroke being drawn.
        /// </summary>
        public void TouchUp()
        {
            // With no last point, the next Move draws no line and starts a new segment from its
            // own point.
            _lastPoint = null;
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // A bitmap is created only when none exists, so a signature that was set survives
            // layout. An existing bitmap is not resized when the view changes size.
            if (_canvasBitmap == null && w > 0 && h > 0)
                CanvasBitmap = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            var point = new PointF(e.GetX(), e.GetY());
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    // Down only starts the stroke. A single tap adds one point and draws nothing.
                    _lastPoint = point;
                    _points.Add(point);
                    return true;
                case MotionEventActions.Move:
                case MotionEventActions.Up:
                    // Creates the bitmap on demand if the view was laid out after CanvasBitmap was
                    // set to null.
                    if (_canvas == null && Width > 0 && Height > 0)
                        CanvasBitmap = Bitmap.CreateBitmap(Width, Height, Bitmap.Config.Argb8888);
                    if (_lastPoint != null)
                        _canvas?.DrawLine(_lastPoint.X, _lastPoint.Y, point.X, point.Y, _paint);
                    _lastPoint = point;
                    // The points of all strokes go into one array, with no marker between strokes.
                    _points.Add(point);
                    // Invalidate makes OnDraw show the updated bitmap.
                    Invalidate();
                    return true;
            }
            // Other actions, such as Cancel, go to the base view.
            return base.OnTouchEvent(e);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            if (_canvasBitmap != null)
                canvas.DrawBitmap(_canvasBitmap, 0, 0, null);
        }
    }
}
