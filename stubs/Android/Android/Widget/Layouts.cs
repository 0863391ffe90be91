// Stand-in for Android.Widget layouts (LinearLayout, FrameLayout, RelativeLayout, ScrollView, TableLayout...): children and their layout params, a plain stacked layout.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.StandIn;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1,
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }

		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			if (attrs is XmlAttributeSet set && set.Get("orientation") == "vertical")
				Orientation = Orientation.Vertical;
		}

		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }

		protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Orientation Orientation { get; set; }
		public float WeightSum { get; set; }
		public GravityFlags Gravity { get; private set; }
		public void SetGravity(GravityFlags gravity) => Gravity = gravity;
		public void SetVerticalGravity(GravityFlags gravity) => Gravity = gravity;
		public ShowDividers ShowDividers { get; set; }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() =>
			Orientation == Orientation.Horizontal ? new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) : new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => LayoutBuilder.ReadLayoutParams(attrs, new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source)
			{
				if (source is LayoutParams l)
				{
					Weight = l.Weight;
					Gravity = l.Gravity;
				}
			}
			public LayoutParams(MarginLayoutParams source) : this((ViewGroup.LayoutParams)source) { }
			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }

			public float Weight { get; set; }
			public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
		}
	}

	[Flags]
	public enum ShowDividers
	{
		None = 0,
		Beginning = 1,
		Middle = 2,
		End = 4,
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
		public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
		protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		/// <summary>The window's root (the host does not print it).</summary>
		internal bool IsDecor { get; set; }

		public GravityFlags ForegroundGravity { get; set; }
		public void SetForegroundGravity(GravityFlags gravity) => ForegroundGravity = gravity;

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => LayoutBuilder.ReadLayoutParams(attrs, new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
			public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
		}
	}

	public enum LayoutRules
	{
		LeftOf = 0,
		RightOf = 1,
		Above = 2,
		Below = 3,
		AlignBaseline = 4,
		AlignLeft = 5,
		AlignTop = 6,
		AlignRight = 7,
		AlignBottom = 8,
		AlignParentLeft = 9,
		AlignParentTop = 10,
		AlignParentRight = 11,
		AlignParentBottom = 12,
		CenterInParent = 13,
		CenterHorizontal = 14,
		CenterVertical = 15,
		StartOf = 16,
		EndOf = 17,
		AlignStart = 18,
		AlignEnd = 19,
		AlignParentStart = 20,
		AlignParentEnd = 21,
	}

	public class RelativeLayout : ViewGroup
	{
		public const int True = -1;

		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
		protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public GravityFlags Gravity { get; private set; }
		public void SetGravity(GravityFlags gravity) => Gravity = gravity;

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => LayoutBuilder.ReadLayoutParams(attrs, new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));

		public new class LayoutParams : MarginLayoutParams
		{
			private readonly Dictionary<LayoutRules, int> _rules = new Dictionary<LayoutRules, int>();

			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public LayoutParams(MarginLayoutParams source) : base(source) { }
			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }

			public void AddRule(LayoutRules verb) => _rules[verb] = True;
			public void AddRule(LayoutRules verb, int subject) => _rules[verb] = subject;
			public int[] GetRules()
			{
				var r = new int[22];
				foreach (var kv in _rules)
					r[(int)kv.Key] = kv.Value;
				return r;
			}
		}
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
		protected ScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public bool FillViewport { get; set; }
		public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
		public void SmoothScrollBy(int dx, int dy) => ScrollBy(dx, dy);
		public bool FullScroll(FocusSearchDirection direction) => true;
	}

	public class HorizontalScrollView : FrameLayout
	{
		public HorizontalScrollView(Context context) : base(context) { }
		public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected HorizontalScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public bool FillViewport { get; set; }
		public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
		public bool FullScroll(FocusSearchDirection direction) => true;
	}

	public class TableLayout : LinearLayout
	{
		public TableLayout(Context context) : base(context) { Orientation = Orientation.Vertical; }
		public TableLayout(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = Orientation.Vertical; }
		protected TableLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }


		public new class LayoutParams : LinearLayout.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, float weight) : base(width, height, weight) { }
		}
	}

	public class TableRow : LinearLayout
	{
		public TableRow(Context context) : base(context) { }
		public TableRow(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected TableRow(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public new class LayoutParams : LinearLayout.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, float weight) : base(width, height, weight) { }
			public LayoutParams(int column) : base(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent) { Column = column; }
			public int Column { get; set; }
		}
	}

	public sealed class Space : View
	{
		public Space(Context context) : base(context) { }
		public Space(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}
