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
	/// <summary>
	/// Layout classes that hold children and build layout params for them, reading a few attributes
	/// from XML. The params of a LinearLayout copy weight and gravity only from another
	/// LinearLayout's params.
	/// </summary>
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
			// Only the orientation attribute is read here. Android's LinearLayout also reads
			// gravity, weightSum and its other attributes.
			if (attrs is XmlAttributeSet set && set.Get("orientation") == "vertical")
				Orientation = Orientation.Vertical;
		}

		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

		public Orientation Orientation { get; set; }
		public float WeightSum { get; set; }
		public GravityFlags Gravity { get; private set; }
		public void SetGravity(GravityFlags gravity) => Gravity = gravity;
		/// <summary>
		/// Replaces the whole gravity, unlike Android, which changes only the vertical bits and
		/// keeps the horizontal ones.
		/// </summary>
		public void SetVerticalGravity(GravityFlags gravity) => Gravity = gravity;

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

			public float Weight { get; set; }
			public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
		}
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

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
			public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
		}
	}

	public enum LayoutRules
	{
		AlignParentLeft = 9,
		AlignParentRight = 11,
		CenterHorizontal = 14,
	}

	public class RelativeLayout : ViewGroup
	{
		public const int True = -1;

		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => LayoutBuilder.ReadLayoutParams(attrs, new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));

		public new class LayoutParams : MarginLayoutParams
		{
			private readonly Dictionary<LayoutRules, int> _rules = new Dictionary<LayoutRules, int>();

			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public LayoutParams(MarginLayoutParams source) : base(source) { }

			public void AddRule(LayoutRules verb) => _rules[verb] = True;
		}
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// Always returns true and scrolls nothing, while Android moves to the top or bottom edge.
		/// </summary>
		public bool FullScroll(FocusSearchDirection direction) => true;
	}

	public class HorizontalScrollView : FrameLayout
	{
		public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class TableLayout : LinearLayout
	{
		public TableLayout(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = Orientation.Vertical; }
	}

	public class TableRow : LinearLayout
	{
		public TableRow(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public sealed class Space : View
	{
		public Space(Context context) : base(context) { }
	}
}
