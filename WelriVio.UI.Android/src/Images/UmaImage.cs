using System;
using System.Linq;
using System.IO;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.Content;
using WelriVio.Utility.Svg;
using WelriVio.UI.Helpers;
using WelriVio.Utility;
using Path = Android.Graphics.Path;

namespace WelriVio.UI.Images
{
    /// <summary>
    /// Useful extensions to the UmaImage class.
    /// </summary>
    public static class UmaImageExtensions
    {
        /// <summary>
        /// Convert the UmaImage to a drawable.
        /// </summary>
        /// <param name="umaImage">UmaImage to convert.</param>
        /// <param name="context">Android context.</param>
        /// <param name="size">Size of the image.</param>
        /// <param name="color">Colour of the image.</param>
        /// <returns>The converted drawable</returns>
        public static Drawable ToDrawable(this UmaImage umaImage, Android.Content.Context context, Size size, Android.Graphics.Color? color = null)
        {
            return umaImage.ToUmaImageView(context, color).ToDrawable(size);
        }

        /// <summary>
        /// Convert the UmaImage to UmaImageView.
        /// </summary>
        /// <param name="umaImage">UmaImage to convert.</param>
        /// <param name="context">Android context.</param>
        /// <param name="color">Colour of the image.</param>
        /// <returns>The converted UmaImageView</returns>
        public static UmaImageView ToUmaImageView(this UmaImage umaImage, Android.Content.Context context, Android.Graphics.Color? color = null)
        {
            return new UmaImageView(context, umaImage, color);
        }
    }

    /// <summary>
    /// UmaImageView class.
    /// </summary>
    public class UmaImageView : View
    {
        private UmaImage _image;
        private Path _path;
        private Android.Graphics.Color? _color;
        private Android.Graphics.Color? _originalPathColor;

        /// <summary>
        /// Collects SVG segments into an Android Path; only the end and control points are used
        /// because Path continues from its current point.
        /// </summary>
        private class PathCreator : IPathCreator
        {
            public Path Path { get; set; }

            public void AddBezier(SvgPoint start, SvgPoint firstControlPoint, SvgPoint secondControlPoint, SvgPoint end)
            {
                Path.CubicTo(firstControlPoint.X, firstControlPoint.Y, secondControlPoint.X, secondControlPoint.Y, end.X, end.Y);
            }

            public void AddBezier(float startX, float startY, float v1, float v2, float v3, float v4, float endpointX, float endpointY)
            {
                Path.CubicTo(v1, v2, v3, v4, endpointX, endpointY);
            }

            public void AddLine(SvgPoint start, SvgPoint end)
            {
                Path.LineTo(end.X, end.Y);
            }

            public void CloseFigure()
            {
                Path.Close();
            }

            /// <summary>
            /// Creates the Path lazily on the first figure, and every figure starts with a MoveTo
            /// so segments are not joined to the previous figure.
            /// </summary>
            public void StartFigure(SvgPoint start, SvgPoint end)
            {
                if (Path == null)
                {
                    Path = new Path();
                }

                Path.MoveTo(start.X, start.Y);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WelriVio.UI.Images.UmaImageView"/> class.
        /// </summary>
        /// <param name="context">Android context.</param>
        public UmaImageView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WelriVio.UI.Images.UmaImageView"/> class
        /// </summary>
        /// <param name="context">Android context.</param>
        /// <param name="image">UmaImage..</param>
        /// <param name="color">Colour.</param>
        public UmaImageView(Context context, UmaImage image, Android.Graphics.Color? color = null) : base(context)
        {
            _image = image;
            _color = color;

            // Only resource names ending in ".svg" get a vector path; other images are drawn from
            // their raw resource stream by the conversion methods.
            if (_image != null && _image.ResourceName.EndsWith(".svg"))
            {
                _path = RecreatePath();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WelriVio.UI.Images.UmaImageView"/> class.
        /// </summary>
        /// <param name="context">Android context.</param>
        /// <param name="attrs">IAttributeSet object.</param>
        public UmaImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WelriVio.UI.Images.UmaImageView"/> class.
        /// </summary>
        /// <param name="context">Android context.</param>
        /// <param name="attrs">IAttributeSet object.</param>
        /// <param name="defStyleAttr">Style attributed.</param>
        public UmaImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WelriVio.UI.Images.UmaImageView"/> class.
        /// </summary>
        /// <param name="context">Android context.</param>
        /// <param name="attrs">IAttributeSet object.</param>
        /// <param name="defStyleAttr">Style attributed.</param>
        /// <param name="defStyleRes">Style resource.</param>
        public UmaImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// UmaImage to display in view.
        /// </summary>
        /// <value>The image.</value>
        public UmaImage Image
        {
            get => _image;
            set
            {
                _image = value;
                UpdatePath();
            }
        }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>The path.</value>
        public Path Path
        {
            get => _path;

            set
            {
                _path = value;
                Invalidate();
            }
        }

        public Android.Graphics.Color? Color { get => _color; set
            {
                _color = value;
                UpdatePath();
            }
        }

        public ImageView ToImageView(Size size)
        {
            ImageView imageView = new ImageView(Context);

            Bitmap bitmap = ToBitmap(size);
            if (bitmap != null)
            {
                imageView.SetImageBitmap(bitmap);
            }

            return imageView;
        }

        /// <summary>
        /// Convert the UmaImage to a bitmap.
        /// </summary>
        /// <param name="size">Size of the image to convert.</param>
        /// <returns>The converted bitmap</returns>
        public Bitmap ToBitmap(Size size)
        {
            // Throws if no image is set, unlike ToDrawable, which returns null for a missing
            // image.
            if (_image.ResourceName.EndsWith(".svg"))
            {
                return SvgToBitmap(size);
            }
            else
            {
                return ResourceToBitmap(size);
            }
        }

        /// <summary>
        /// Convert the UmaImage to a drawable.
        /// </summary>
        /// <param name="size">Size of the image to convert.</param>
        /// <returns>The converted drawable</returns>
        public Drawable ToDrawable(Size size)
        {
            return ToDrawable(size.Width, size.Height);
        }

        /// <summary>
        /// Convert the UmaImage to a drawable.
        /// </summary>
        /// <param name="width">Width of the image to convert.</param>
        /// <param name="height">Height of the image to convert.</param>
        /// <returns>The converted drawable</returns>
        public Drawable ToDrawable(int width, int height)
        {
            if (_image == null)
            {
                return null;
            }

            // Vector sizes are taken as dp and converted to pixels here, while raster resources
            // ignore the size and keep their own dimensions.
            if (_image.ResourceName.EndsWith(".svg"))
            {
                width = (int)DisplayHelper.ConvertDpToPixel(width, Context);
                height = (int)DisplayHelper.ConvertDpToPixel(height, Context);
                var size = new Size(width, height);
                return SvgToDrawable(size);
            }
            else
            {
                return ResourceToDrawable();
            }
        }

        private Drawable ResourceToDrawable()
        {
            try
            {
                using (var stream = _image.FileStream())
                {
                    return Drawable.CreateFromStream(stream, _image.ResourceName);
                }
            }
            catch (Exception e)
            {
                Logger.Current.Log("Failed to convert embedded resource '" + _image.ResourceName + "' to drawable, error: " + e.Message, MessageType.Error);
            }

            return null;
        }

        private Drawable SvgToDrawable(Size size)
        {
            try
            {
                // Rebuilds the shared _path at the target size, which replaces the path scaled to
                // the view; the next size change or property set rebuilds it for the view.
                _path = RecreatePath(size);

                Bitmap bitmap = Bitmap.CreateBitmap(size.Width, size.Height, Bitmap.Config.Argb8888);
                DisplayMetrics displayMetrics = Context.Resources.DisplayMetrics;
                // Stamps the bitmap with the screen density so BitmapDrawable does not rescale it
                // again; SvgToBitmap leaves the default density.
                bitmap.Density = (int)displayMetrics.DensityDpi;
                Canvas canvas = new Canvas(bitmap);

                DrawToCanvas(canvas);

                return new BitmapDrawable(Context.Resources, bitmap);
            }
            catch (Exception e)
            {
                Logger.Current.Log("Failed to convert view '" + _image.ResourceName + "' to drawable, error: " + e.Message, MessageType.Error);
            }

            return null;
        }

        private Bitmap SvgToBitmap(Size size)
        {
            try
            {
                _path = RecreatePath(size);

                Bitmap bitmap = Bitmap.CreateBitmap(size.Width, size.Height, Bitmap.Config.Argb8888);
                Canvas canvas = new Canvas(bitmap);

                DrawToCanvas(canvas);

                return bitmap;
            }
            catch (Exception e)
            {
                Logger.Current.Log("Failed to convert view '" + _image.ResourceName + "' to bitmap, error: " + e.Message, MessageType.Error);
            }

            return null;
        }

        private Bitmap ResourceToBitmap(Size size)
        {
            try
            {
                using (var stream = _image.FileStream())
                {
                    // The decoded bitmap is stretched to exactly the requested size without
                    // filtering, so the aspect ratio is not kept.
                    return Bitmap.CreateScaledBitmap(BitmapFactory.DecodeStream(stream), size.Width, size.Height, false);
                }
            }
            catch (Exception e)
            {
                Logger.Current.Log("Failed to convert embedded resource '" + _image.ResourceName + "' to bitmap, error: " + e.Message, MessageType.Error);
            }

            return null;
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            UpdatePath();
        }

        protected override void OnDraw(Canvas canvas)
        {
            DrawToCanvas(canvas);
        }

        private void DrawToCanvas(Canvas canvas)
        {
            if (Path != null)
            {
                Paint paint = new Paint() { Color = GetColor(), AntiAlias = true };
                canvas.DrawPath(Path, paint);
            }
        }

        /// <summary>
        /// Colour priority: explicit view colour, then the image's own colour, then the fill of the
        /// first SVG path, then black.
        /// </summary>
        private Android.Graphics.Color GetColor()
        { 
            if (Color != null)
            {
                return Color.Value;
            }
            else if (Image.Color != null)
            {
                return Image.Color.Value.ToUIColor();
            }
            else if (_originalPathColor != null)
            {
                return _originalPathColor.Value;
            }

            return Android.Graphics.Color.Black;
        }

        private void UpdatePath()
        {
            // Every change of image, colour or size discards the current path, including one
            // assigned through the Path setter.
            _path = RecreatePath();

            Invalidate();
        }

        private Path RecreatePath(Size size = null)
        {
            if (Image == null)
            {
                return null;
            }

            try
            {
                var svgData = Image.GetSvgData();
                if (svgData == null)
                {
                    return null;
                }

                var pathCreator = new PathCreator();

                var path = new Path();

                foreach (var pathData in svgData.Paths)
                {
                    foreach (var segment in pathData.PathSegments)
                    {
                        segment.AddToPath(pathCreator);
                    }

                    // Each SVG path is built separately and merged, and the creator gets a fresh
                    // Path so figures from one SVG path do not carry into the next.
                    path.AddPath(pathCreator.Path);
                    pathCreator.Path = new Path();
                }

                if (svgData.Paths.Any())
                {
                    // Only the first path's fill colour is kept, so multi-coloured SVGs draw in a
                    // single colour.
                    _originalPathColor = svgData.Paths.First().FillColor.ToUIColor();
                }

                //Apply scaling if needed
                if (svgData.Width.HasValue && svgData.Height.HasValue)
                {
                    // Scaling uses one uniform factor: the height ratio when the width ratio is
                    // bigger, otherwise the width ratio. For a 48x24 target on a 24x24 SVG,
                    // both axes scale by 1.
                    var isWidthRatioBigger = false;

                    float xRatio;
                    float yRatio;

                    if (size != null)
                    {
                        xRatio = ((float)size.Width / (float)svgData.Width.Value);
                        yRatio = ((float)size.Height / (float)svgData.Height.Value);

                        isWidthRatioBigger = xRatio > yRatio ? true : false;
                    }
                    else if (Width > 0 && Height > 0)
                    {
                        xRatio = ((float)Width / (float)svgData.Width.Value);
                        yRatio = ((float)Height / (float)svgData.Height.Value);

                        isWidthRatioBigger = xRatio > yRatio ? true : false;
                    }
                    else
                    {
                        // Without an explicit size or a measured view, the path keeps its native
                        // SVG coordinates.
                        yRatio = 1;
                        xRatio = 1;
                    }

                    if (xRatio != 1 || yRatio != 1)
                    {
                        // Scale path
                        Matrix matrix = new Matrix();
                        matrix.SetScale(isWidthRatioBigger ? yRatio : xRatio, isWidthRatioBigger ? yRatio : xRatio);
                        path.Transform(matrix);
                    }
                }

                return path;
            }
            catch (Exception e)
            {
                Logger.Current.Log("Failed to convert UmaImage to Canvas for image '" + Image.ResourceName + "'. Error: " + e, MessageType.Error);
            }

            return null;
        }
    }
}
