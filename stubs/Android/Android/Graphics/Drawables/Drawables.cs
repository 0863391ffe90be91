// Stand-in for Android.Graphics.Drawables: drawables keep their settings (colors, bounds, layers); nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content.Res;
using Android.Graphics.Drawables.Shapes;
using Android.Runtime;

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		protected Drawable() { }

		public Rect Bounds { get; set; } = new Rect();
		public virtual int IntrinsicWidth => -1;
		public virtual int IntrinsicHeight => -1;
		public virtual int MinimumWidth => Math.Max(0, IntrinsicWidth);
		public virtual int MinimumHeight => Math.Max(0, IntrinsicHeight);
		public virtual int Alpha { get; set; } = 255;
		public virtual int Opacity => -3;
		public ColorFilter ColorFilter { get; private set; }
		public ColorStateList TintList { get; private set; }

		public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);
		public virtual void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;
		public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
		public virtual void SetTint(int tintColor) => TintList = ColorStateList.ValueOf(new Color(tintColor));
		public virtual void SetTintList(ColorStateList tint) => TintList = tint;
		public virtual void SetAlpha(int alpha) => Alpha = alpha;
		public virtual Drawable Mutate() => this;
		public virtual void Draw(Canvas canvas) { }
		/// <summary>
		/// Does nothing in this stub; in Android it asks the drawable's callback, usually the view
		/// showing it, to redraw.
		/// </summary>
		public void InvalidateSelf() { }

		public static Drawable CreateFromStream(Stream @is, string srcName) => new BitmapDrawable(Resources.System, BitmapFactory.DecodeStream(@is));

	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable() { }
		public ColorDrawable(Color color) { Color = color; }
		public Color Color { get; set; }
		public override int Opacity => Color.A == 255 ? -1 : Color.A == 0 ? -2 : -3;
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Resources res, Bitmap bitmap) { Bitmap = bitmap; }
		public Bitmap Bitmap { get; }
		public override int IntrinsicWidth => Bitmap?.Width ?? -1;
		public override int IntrinsicHeight => Bitmap?.Height ?? -1;
	}

	public class GradientDrawable : Drawable
	{
		public GradientDrawable() { }

		public ColorStateList Color { get; private set; }
		public float CornerRadius { get; private set; }
		public float[] CornerRadii { get; private set; }
		public int StrokeWidth { get; private set; }
		public ColorStateList StrokeColor { get; private set; }
		public ShapeType Shape { get; private set; }

		public void SetColor(int argb) => Color = ColorStateList.ValueOf(new Color(argb));
		public void SetCornerRadius(float radius) => CornerRadius = radius;
		public void SetCornerRadii(float[] radii) => CornerRadii = radii;
		public void SetStroke(int width, int color) { StrokeWidth = width; StrokeColor = ColorStateList.ValueOf(new Color(color)); }
		public void SetShape(ShapeType shape) => Shape = shape;
	}

	public enum ShapeType
	{
		Rectangle = 0,
	}

	public class ShapeDrawable : Drawable
	{
		public ShapeDrawable() { }
		public ShapeDrawable(Shape s) { Shape = s; }
		public Shape Shape { get; set; }
		public Paint Paint { get; } = new Paint();
		public int IntrinsicWidthValue { get; set; } = -1;
		public override int IntrinsicWidth => IntrinsicWidthValue;
		private int _height = -1;
		/// <summary>
		/// Stays -1 in this stub because nothing sets it, while Android's ShapeDrawable changes it
		/// through setIntrinsicHeight.
		/// </summary>
		public override int IntrinsicHeight => _height;
	}

	public class PaintDrawable : ShapeDrawable
	{
		public PaintDrawable(Color color) { Paint.Color = color; }
		public float CornerRadius { get; private set; }
		public void SetCornerRadius(float radius) => CornerRadius = radius;
	}

	public class LayerDrawable : Drawable
	{
		private readonly List<Drawable> _layers;

		public LayerDrawable(Drawable[] layers) { _layers = new List<Drawable>(layers); }
	}

	public class StateListDrawable : Drawable
	{
		private readonly List<(int[] states, Drawable drawable)> _states = new List<(int[], Drawable)>();
		public void AddState(int[] stateSet, Drawable drawable) => _states.Add((stateSet, drawable));
	}
}

namespace Android.Graphics.Drawables.Shapes
{
	public abstract class Shape : Java.Lang.Object
	{
		public float Width { get; private set; }
		public float Height { get; private set; }
		public void Resize(float width, float height) { Width = width; Height = height; }
	}

	public class RectShape : Shape { }

	public class OvalShape : RectShape { }

	public class PathShape : Shape
	{
		public PathShape(Path path, float stdWidth, float stdHeight)
		{
			Path = path;
			Resize(stdWidth, stdHeight);
		}

		public Path Path { get; }
	}
}
