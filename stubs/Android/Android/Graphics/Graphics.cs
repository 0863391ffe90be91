// Stand-in for Android.Graphics drawing types: geometry and paint keep their values; the canvas draws nothing.
using System;
using Android.Runtime;

namespace Android.Graphics
{
	public class Point : Java.Lang.Object
	{
		public Point() { }
		public int X { get; set; }
		public int Y { get; set; }
	}

	public class PointF : Java.Lang.Object
	{
		public PointF(float x, float y) { X = x; Y = y; }
		public float X { get; set; }
		public float Y { get; set; }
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
		public float ExactCenterX() => (Left + Right) / 2f;
		public float ExactCenterY() => (Top + Bottom) / 2f;
		public bool Contains(int x, int y) => x >= Left && x < Right && y >= Top && y < Bottom;
		public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public void Offset(int dx, int dy) { Left += dx; Right += dx; Top += dy; Bottom += dy; }
		public void OffsetTo(int newLeft, int newTop) => Offset(newLeft - Left, newTop - Top);
	}

	[Flags]
	public enum PaintFlags
	{
		AntiAlias = 1,
		UnderlineText = 8,
	}

	public class Paint : Java.Lang.Object
	{
		public Paint() { }
		public Paint(PaintFlags flags) { Flags = flags; }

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
		public bool Dither { get; set; }

		public void SetStyle(Style style) => _style = style;
		public void SetARGB(int a, int r, int g, int b) => Color = new Color(r, g, b, a);
		public void SetTypeface(Typeface typeface) => Typeface = typeface;

		/// <summary>Text is measured as TextSize*0.55 per character, TextSize high.</summary>
		public float MeasureText(string text) => (text?.Length ?? 0) * TextSize * 0.55f;

		/// <summary>
		/// Android measures the glyphs, but this stub returns the MeasureText estimate with the
		/// baseline at 0. For example, TextSize 20 and "abcd" give left 0, top -20, right 44 and
		/// bottom 0.
		/// </summary>
		public void GetTextBounds(string text, int start, int end, Rect bounds) => bounds.Set(0, (int)-TextSize, (int)MeasureText(text.Substring(start, end - start)), 0);

		/// <summary>
		/// Ascent and descent are fixed fractions of TextSize in this stub, not values from the
		/// typeface's font metrics as in Android.
		/// </summary>
		public float Ascent() => -TextSize * 0.8f;
		public float Descent() => TextSize * 0.2f;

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
	}

	public class Path : Java.Lang.Object
	{
		public Path() { }
		public Path(Path src) { IsEmpty = src.IsEmpty; }
		public bool IsEmpty { get; private set; } = true;
		public void MoveTo(float x, float y) => IsEmpty = false;
		public void LineTo(float x, float y) => IsEmpty = false;
		public void CubicTo(float x1, float y1, float x2, float y2, float x3, float y3) => IsEmpty = false;
		public void Close() { }
		public void AddPath(Path src) => IsEmpty &= src.IsEmpty;
		public void AddCircle(float x, float y, float radius, Direction dir) => IsEmpty = false;
		/// <summary>
		/// Does nothing in this stub because no points are kept, while Android moves every point of
		/// the path by the matrix.
		/// </summary>
		public void Transform(Matrix matrix) { }

		public sealed class Direction : Java.Lang.Object
		{
			public static readonly Direction Ccw = new Direction();
		}
	}

	public class Matrix : Java.Lang.Object
	{
		public void SetRotate(float degrees) { }
		public void SetScale(float sx, float sy) { }
		public bool PostScale(float sx, float sy) => true;
	}

	public class Canvas : Java.Lang.Object
	{
		public Canvas(Bitmap bitmap) { Bitmap = bitmap; }
		internal Bitmap Bitmap { get; private set; }
		public void SetBitmap(Bitmap bitmap) => Bitmap = bitmap;
		public int Width => Bitmap?.Width ?? 0;
		public int Height => Bitmap?.Height ?? 0;
		private int _saves;
		public int Save() => ++_saves;
		/// <summary>
		/// Restoring more often than saving only drives the count below zero in this stub; Android
		/// treats such an underflow as an error.
		/// </summary>
		public void Restore() => _saves--;
		public void Rotate(float degrees, float px, float py) { }
		public bool ClipPath(Path path) => true;
		public void DrawColor(Color color) => Bitmap?.Touch();
		public void DrawText(string text, float x, float y, Paint paint) => Bitmap?.Touch();
		public void DrawCircle(float cx, float cy, float radius, Paint paint) => Bitmap?.Touch();
		public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) => Bitmap?.Touch();
		public void DrawRect(float left, float top, float right, float bottom, Paint paint) => Bitmap?.Touch();
		public void DrawRoundRect(float left, float top, float right, float bottom, float rx, float ry, Paint paint) => Bitmap?.Touch();
		public void DrawPath(Path path, Paint paint) => Bitmap?.Touch();
		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) => Bitmap?.Touch();
		public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint) => Bitmap?.Touch();
	}

	public sealed class Typeface : Java.Lang.Object
	{
		private Typeface(string family, TypefaceStyle style) { Family = family; Style = style; }
		internal string Family { get; }
		public TypefaceStyle Style { get; }
		public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
		public static Typeface DefaultBold { get; } = new Typeface("sans-serif", TypefaceStyle.Bold);
	}

	[Flags]
	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
	}

	public class PorterDuff : Java.Lang.Object
	{
		public sealed class Mode : Java.Lang.Object
		{
			public static readonly Mode SrcIn = new Mode("SRC_IN");
			public static readonly Mode SrcAtop = new Mode("SRC_ATOP");
			public static readonly Mode Multiply = new Mode("MULTIPLY");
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
		SrcIn,
	}

	public class BlendModeColorFilter : ColorFilter
	{
		public BlendModeColorFilter(Color color, BlendMode mode) { Color = color; Mode = mode; }
		public Color Color { get; }
		public BlendMode Mode { get; }
	}
}
