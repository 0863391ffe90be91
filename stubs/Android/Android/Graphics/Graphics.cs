// Stand-in for Android.Graphics drawing types: geometry and paint keep their values; the canvas draws nothing.
using System;
using Android.Runtime;

namespace Android.Graphics
{
	public class Point : Java.Lang.Object
	{
		public Point() { }
		public Point(int x, int y) { X = x; Y = y; }
		public int X { get; set; }
		public int Y { get; set; }
		public void Set(int x, int y) { X = x; Y = y; }
	}

	public class PointF : Java.Lang.Object
	{
		public PointF() { }
		public PointF(float x, float y) { X = x; Y = y; }
		public float X { get; set; }
		public float Y { get; set; }
		public void Set(float x, float y) { X = x; Y = y; }
	}

	public class Rect : Java.Lang.Object
	{
		public Rect() { }
		public Rect(int left, int top, int right, int bottom) { Set(left, top, right, bottom); }
		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
		public int Width() => Right - Left;
		public int Height() => Bottom - Top;
		public int CenterX() => (Left + Right) / 2;
		public int CenterY() => (Top + Bottom) / 2;
		public float ExactCenterX() => (Left + Right) / 2f;
		public float ExactCenterY() => (Top + Bottom) / 2f;
		public bool Contains(int x, int y) => x >= Left && x < Right && y >= Top && y < Bottom;
		public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public void Offset(int dx, int dy) { Left += dx; Right += dx; Top += dy; Bottom += dy; }
		public void OffsetTo(int newLeft, int newTop) => Offset(newLeft - Left, newTop - Top);
	}

	public class RectF : Java.Lang.Object
	{
		public RectF() { }
		public RectF(float left, float top, float right, float bottom) { Set(left, top, right, bottom); }
		public RectF(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom) { }
		public float Left { get; set; }
		public float Top { get; set; }
		public float Right { get; set; }
		public float Bottom { get; set; }
		public float Width() => Right - Left;
		public float Height() => Bottom - Top;
		public float CenterX() => (Left + Right) / 2;
		public float CenterY() => (Top + Bottom) / 2;
		public bool Contains(float x, float y) => x >= Left && x < Right && y >= Top && y < Bottom;
		public void Set(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
	}

	[Flags]
	public enum PaintFlags
	{
		AntiAlias = 1,
		FilterBitmap = 2,
		Dither = 4,
		UnderlineText = 8,
		StrikeThruText = 16,
		FakeBoldText = 32,
	}

	public class Paint : Java.Lang.Object
	{
		public Paint() { }
		public Paint(PaintFlags flags) { Flags = flags; }
		public Paint(Paint paint)
		{
			Flags = paint.Flags;
			Color = paint.Color;
			StrokeWidth = paint.StrokeWidth;
			TextSize = paint.TextSize;
			TextAlign = paint.TextAlign;
			_style = paint._style;
		}

		private Style _style = Style.Fill;

		public void Set(Paint src)
		{
			Flags = src.Flags;
			Color = src.Color;
			StrokeWidth = src.StrokeWidth;
			TextSize = src.TextSize;
			TextAlign = src.TextAlign;
			_style = src._style;
			Typeface = src.Typeface;
		}

		public PaintFlags Flags { get; set; }
		public Color Color { get; set; } = Color.Black;
		public float StrokeWidth { get; set; }
		public float TextSize { get; set; } = 12;
		public Align TextAlign { get; set; } = Align.Left;
		public Typeface Typeface { get; private set; }
		public bool AntiAlias { get => (Flags & PaintFlags.AntiAlias) != 0; set => Flags = value ? Flags | PaintFlags.AntiAlias : Flags & ~PaintFlags.AntiAlias; }
		public int Alpha { get => Color.A; set => Color = new Color(Color.R, Color.G, Color.B, value); }
		public Shader Shader { get; private set; }
		public ColorFilter ColorFilter { get; private set; }
		public Xfermode Xfermode { get; private set; }
		public PathEffect PathEffect { get; private set; }
		public bool FakeBoldText { get; set; }
		public bool UnderlineText { get; set; }
		public bool Dither { get; set; }
		public bool FilterBitmap { get; set; }

		public void SetStyle(Style style) => _style = style;
		public void SetARGB(int a, int r, int g, int b) => Color = new Color(r, g, b, a);
		public void SetTypeface(Typeface typeface) => Typeface = typeface;
		public ColorFilter SetColorFilter(ColorFilter filter) { ColorFilter = filter; return filter; }
		public void SetShadowLayer(float radius, float dx, float dy, Color shadowColor) { }

		/// <summary>Text is measured as TextSize*0.55 per character, TextSize high.</summary>
		public float MeasureText(string text) => (text?.Length ?? 0) * TextSize * 0.55f;

		public void GetTextBounds(string text, int start, int end, Rect bounds) => bounds.Set(0, (int)-TextSize, (int)MeasureText(text.Substring(start, end - start)), 0);

		public float Ascent() => -TextSize * 0.8f;
		public float Descent() => TextSize * 0.2f;

		public class FontMetrics : Java.Lang.Object
		{
			public float Ascent { get; set; }
			public float Descent { get; set; }
			public float Top { get; set; }
			public float Bottom { get; set; }
		}

		public sealed class Style : Java.Lang.Object
		{
			public static readonly Style Fill = new Style("FILL");
			public static readonly Style Stroke = new Style("STROKE");
			public static readonly Style FillAndStroke = new Style("FILL_AND_STROKE");
			private readonly string _name;
			private Style(string name) { _name = name; }
			public override string ToString() => _name;
		}

		public sealed class Align : Java.Lang.Object
		{
			public static readonly Align Left = new Align("LEFT");
			public static readonly Align Center = new Align("CENTER");
			public static readonly Align Right = new Align("RIGHT");
			private readonly string _name;
			private Align(string name) { _name = name; }
			public override string ToString() => _name;
		}

		public sealed class Cap : Java.Lang.Object
		{
			public static readonly Cap Round = new Cap();
		}

		public sealed class Join : Java.Lang.Object
		{
			public static readonly Join Round = new Join();
		}
	}

	public class Path : Java.Lang.Object
	{
		public Path() { }
		public Path(Path src) { IsEmpty = src.IsEmpty; }
		public bool IsEmpty { get; private set; } = true;
		public void Reset() => IsEmpty = true;
		public void MoveTo(float x, float y) => IsEmpty = false;
		public void LineTo(float x, float y) => IsEmpty = false;
		public void CubicTo(float x1, float y1, float x2, float y2, float x3, float y3) => IsEmpty = false;
		public void Close() { }
		public void AddPath(Path src) => IsEmpty &= src.IsEmpty;
		public void AddCircle(float x, float y, float radius, Direction dir) => IsEmpty = false;
		public void AddRoundRect(RectF rect, float rx, float ry, Direction dir) => IsEmpty = false;
		public void AddRoundRect(RectF rect, float[] radii, Direction dir) => IsEmpty = false;
		public void Transform(Matrix matrix) { }

		public sealed class Direction : Java.Lang.Object
		{
			public static readonly Direction Ccw = new Direction();
		}
	}

	public class Matrix : Java.Lang.Object
	{
		public void Reset() { }
		public void SetRotate(float degrees) { }
		public void SetRotate(float degrees, float px, float py) { }
		public void SetScale(float sx, float sy) { }
		public void SetScale(float sx, float sy, float px, float py) { }
		public bool PostScale(float sx, float sy) => true;
		public bool PostScale(float sx, float sy, float px, float py) => true;
		public bool PostRotate(float degrees) => true;
		public bool PostRotate(float degrees, float px, float py) => true;
	}

	public class Canvas : Java.Lang.Object
	{
		public Canvas() { }
		public Canvas(Bitmap bitmap) { Bitmap = bitmap; }
		internal Bitmap Bitmap { get; private set; }
		public void SetBitmap(Bitmap bitmap) => Bitmap = bitmap;
		public int Width => Bitmap?.Width ?? 0;
		public int Height => Bitmap?.Height ?? 0;
		private int _saves;
		public int Save() => ++_saves;
		public void Restore() => _saves--;
		public void Rotate(float degrees) { }
		public void Rotate(float degrees, float px, float py) { }
		public void Scale(float sx, float sy) { }
		public void Concat(Matrix matrix) { }
		public bool ClipPath(Path path) => true;
		public bool ClipRect(Rect rect) => true;
		public bool ClipRect(RectF rect) => true;
		public bool ClipRect(float left, float top, float right, float bottom) => true;
		public void DrawColor(Color color) => Bitmap?.Touch();
		public void DrawColor(Color color, PorterDuff.Mode mode) => Bitmap?.Touch();
		public void DrawText(string text, float x, float y, Paint paint) => Bitmap?.Touch();
		public void DrawText(Java.Lang.ICharSequence text, int start, int end, float x, float y, Paint paint) => Bitmap?.Touch();
		public void DrawCircle(float cx, float cy, float radius, Paint paint) => Bitmap?.Touch();
		public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) => Bitmap?.Touch();
		public void DrawRect(RectF rect, Paint paint) => Bitmap?.Touch();
		public void DrawRect(Rect rect, Paint paint) => Bitmap?.Touch();
		public void DrawRect(float left, float top, float right, float bottom, Paint paint) => Bitmap?.Touch();
		public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) => Bitmap?.Touch();
		public void DrawRoundRect(float left, float top, float right, float bottom, float rx, float ry, Paint paint) => Bitmap?.Touch();
		public void DrawPath(Path path, Paint paint) => Bitmap?.Touch();
		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) => Bitmap?.Touch();
		public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint) => Bitmap?.Touch();
		public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint) => Bitmap?.Touch();
		public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint) => Bitmap?.Touch();
	}

	public sealed class Typeface : Java.Lang.Object
	{
		private Typeface(string family, TypefaceStyle style) { Family = family; Style = style; }
		internal string Family { get; }
		public TypefaceStyle Style { get; }
		public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
		public static Typeface DefaultBold { get; } = new Typeface("sans-serif", TypefaceStyle.Bold);
		public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);
		public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.Family ?? "sans-serif", style);
	}

	[Flags]
	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldItalic = 3,
	}

	public class PorterDuff : Java.Lang.Object
	{
		public sealed class Mode : Java.Lang.Object
		{
			public static readonly Mode Clear = new Mode("CLEAR");
			public static readonly Mode Src = new Mode("SRC");
			public static readonly Mode Dst = new Mode("DST");
			public static readonly Mode SrcOver = new Mode("SRC_OVER");
			public static readonly Mode SrcIn = new Mode("SRC_IN");
			public static readonly Mode SrcAtop = new Mode("SRC_ATOP");
			public static readonly Mode DstIn = new Mode("DST_IN");
			public static readonly Mode DstOut = new Mode("DST_OUT");
			public static readonly Mode Multiply = new Mode("MULTIPLY");
			public static readonly Mode Screen = new Mode("SCREEN");
			private readonly string _name;
			private Mode(string name) { _name = name; }
			public override string ToString() => _name;
		}
	}

	public class ColorFilter : Java.Lang.Object { }

	public class PorterDuffColorFilter : ColorFilter
	{
		public PorterDuffColorFilter(Color color, PorterDuff.Mode mode) { Color = color; Mode = mode; }
		public Color Color { get; }
		public PorterDuff.Mode Mode { get; }
	}

	public enum BlendMode
	{
		Clear, Src, Dst, SrcOver, DstOver, SrcIn, DstIn, SrcOut, DstOut, SrcAtop, DstAtop, Xor, Plus, Modulate, Screen, Overlay, Darken, Lighten, ColorDodge, ColorBurn, HardLight, SoftLight, Difference, Exclusion, Multiply, Hue, Saturation, Color, Luminosity,
	}

	public class BlendModeColorFilter : ColorFilter
	{
		public BlendModeColorFilter(Color color, BlendMode mode) { Color = color; Mode = mode; }
		public Color Color { get; }
		public BlendMode Mode { get; }
	}

	public class Xfermode : Java.Lang.Object { }

	public class PorterDuffXfermode : Xfermode
	{
		public PorterDuffXfermode(PorterDuff.Mode mode) { Mode = mode; }
		public PorterDuff.Mode Mode { get; }
	}

	public class PathEffect : Java.Lang.Object { }

	public class DashPathEffect : PathEffect
	{
		public DashPathEffect(float[] intervals, float phase) { }
	}

	public class Shader : Java.Lang.Object
	{
		public enum TileMode
		{
			Clamp = 0,
			Repeat = 1,
			Mirror = 2,
		}
	}

	public class LinearGradient : Shader
	{
		public LinearGradient(float x0, float y0, float x1, float y1, int color0, int color1, TileMode tile) { }
		public LinearGradient(float x0, float y0, float x1, float y1, int[] colors, float[] positions, TileMode tile) { }
	}
}
