// Stand-in for Android.Views.ViewGroup: keeps its children and their layout parameters.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.StandIn;
using Android.Util;

namespace Android.Views
{
	/// <summary>
	/// Holds children in order, gives them this group as parent and passes on attach state, and
	/// measures and lays them out stacked or overlaid; touch events are not passed on to children.
	/// </summary>
	public abstract class ViewGroup : View, IViewParent, IViewManager
	{
		private readonly List<View> _children = new List<View>();

		protected ViewGroup(Context context) : base(context) { }
		protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

		public virtual int ChildCount
		{
			get
			{
				Populate();
				return _children.Count;
			}
		}

		/// <summary>Adapter views build their rows here (the stand-in's layout pass).</summary>
		internal virtual void Populate() { }

		/// <summary>The stand-in's layout pass for this view; true when it changed something.</summary>
		internal virtual bool RunLayoutPass() => false;

		internal IReadOnlyList<View> Children
		{
			get
			{
				Populate();
				return _children;
			}
		}

		public virtual View GetChildAt(int index)
		{
			Populate();
			return index >= 0 && index < _children.Count ? _children[index] : null;
		}

		public int IndexOfChild(View child) => _children.IndexOf(child);

		public bool ClipChildren { get; set; } = true;
		public bool ClipToPadding { get; set; } = true;
		public global::Android.Animation.LayoutTransition LayoutTransition { get; set; }
		public void SetClipChildren(bool clip) => ClipChildren = clip;
		public void SetClipToPadding(bool clip) => ClipToPadding = clip;

		public virtual void AddView(View child) => AddView(child, -1);

		public virtual void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());

		public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

		public virtual void AddView(View child, int index, LayoutParams @params)
		{
			if (child.Parent != null)
				throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			@params = ConvertLayoutParams(@params);
			if (@params != null && child.LayoutParameters != @params)
				child.LayoutParameters = @params;
			if (index < 0 || index > _children.Count)
				_children.Add(child);
			else
				_children.Insert(index, child);
			child.Own(this);
			OnViewAdded(child);
			if (IsAttachedToWindow)
				child.DispatchAttached();
			RequestLayout();
		}

		/// <summary>
		/// Android's checkLayoutParams/generateLayoutParams(p): params of another layout's kind are
		/// copied into this layout's kind (size, margins) when the child is added.
		/// </summary>
		private LayoutParams ConvertLayoutParams(LayoutParams @params)
		{
			if (@params == null)
				return null;
			var kind = GenerateDefaultLayoutParams()?.GetType();
			if (kind == null || kind.IsInstanceOfType(@params))
				return @params;
			var copy = kind.GetConstructor(new[] { typeof(LayoutParams) }) ?? kind.GetConstructor(new[] { typeof(MarginLayoutParams) });
			if (copy == null || !copy.GetParameters()[0].ParameterType.IsInstanceOfType(@params))
				return @params;
			return (LayoutParams)copy.Invoke(new object[] { @params });
		}

		public virtual void RemoveView(View view)
		{
			var i = _children.IndexOf(view);
			if (i >= 0)
				RemoveViewAt(i);
		}

		public virtual void RemoveViewAt(int index)
		{
			var child = _children[index];
			_children.RemoveAt(index);
			child.Own(null);
			OnViewRemoved(child);
			child.DispatchDetached();
			RequestLayout();
		}


		public virtual void RemoveAllViews()
		{
			while (_children.Count > 0)
				RemoveViewAt(_children.Count - 1);
		}


		public virtual void OnViewAdded(View child) { }
		public virtual void OnViewRemoved(View child) { }

		protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

		public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => LayoutBuilder.ReadLayoutParams(attrs, GenerateDefaultLayoutParams());

		/// <summary>
		/// Does nothing here; Android records the flag and passes the request up to the parent.
		/// </summary>
		public void RequestDisallowInterceptTouchEvent(bool disallow) { }

		public virtual void RequestChildFocus(View child, View focused) { }

		public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
		{
			// Android gives a wrap-content child AtMost under an Exactly parent and handles
			// match-parent separately; here a negative dimension just keeps the parent's mode on
			// the padded size.
			if (childDimension >= 0)
				return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
			var size = Math.Max(0, MeasureSpec.GetSize(spec) - padding);
			return MeasureSpec.MakeMeasureSpec(size, MeasureSpec.GetMode(spec));
		}

		/// <summary>Children stacked (down, or across for a horizontal LinearLayout) or laid over each other; enough for sizes to read.</summary>
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			var horizontal = IsHorizontal;
			var stacked = this is Widget.LinearLayout;
			int w = 0, h = 0;
			foreach (var c in _children)
			{
				if (c.Visibility == ViewStates.Gone)
					continue;
				var lp = c.LayoutParameters ?? GenerateDefaultLayoutParams();
				var m = lp as MarginLayoutParams;
				int mh = (m?.LeftMargin ?? 0) + (m?.RightMargin ?? 0), mv = (m?.TopMargin ?? 0) + (m?.BottomMargin ?? 0);
				c.Measure(GetChildMeasureSpec(widthMeasureSpec, PaddingLeft + PaddingRight + mh, lp.Width), GetChildMeasureSpec(heightMeasureSpec, PaddingTop + PaddingBottom + mv, lp.Height));
				if (stacked && horizontal)
				{
					w += c.MeasuredWidth + mh;
					h = Math.Max(h, c.MeasuredHeight + mv);
				}
				else if (stacked)
				{
					h += c.MeasuredHeight + mv;
					w = Math.Max(w, c.MeasuredWidth + mh);
				}
				else
				{
					w = Math.Max(w, c.MeasuredWidth + mh);
					h = Math.Max(h, c.MeasuredHeight + mv);
				}
			}
			SetMeasuredDimension(Fit(Math.Max(w + PaddingLeft + PaddingRight, SuggestedMinimumWidth), widthMeasureSpec), Fit(Math.Max(h + PaddingTop + PaddingBottom, SuggestedMinimumHeight), heightMeasureSpec));
		}

		private bool IsHorizontal => this is Widget.LinearLayout ll && ll.Orientation == Widget.Orientation.Horizontal;

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			var stacked = this is Widget.LinearLayout;
			var horizontal = IsHorizontal;
			int x = PaddingLeft, y = PaddingTop;
			foreach (var c in _children)
			{
				if (c.Visibility == ViewStates.Gone)
					continue;
				var m = c.LayoutParameters as MarginLayoutParams;
				var cx = x + (m?.LeftMargin ?? 0);
				var cy = y + (m?.TopMargin ?? 0);
				c.Layout(cx, cy, cx + c.MeasuredWidth, cy + c.MeasuredHeight);
				if (stacked && horizontal)
					x = cx + c.MeasuredWidth + (m?.RightMargin ?? 0);
				else if (stacked)
					y = cy + c.MeasuredHeight + (m?.BottomMargin ?? 0);
			}
		}

		public override View FindFocus()
		{
			if (IsFocused)
				return this;
			foreach (var c in _children)
			{
				var f = c.FindFocus();
				if (f != null)
					return f;
			}
			return null;
		}

		public override bool HasFocus => FindFocus() != null;

		public override bool DispatchTouchEvent(MotionEvent e)
		{
			// Android also routes the event to the child under the touch point; this stub never
			// passes touches to children.
			if (OnInterceptTouchEvent(e))
				return OnTouchEvent(e);
			return base.DispatchTouchEvent(e);
		}

		internal override View FindView(Predicate<View> match)
		{
			if (match(this))
				return this;
			foreach (var c in _children.ToArray())
			{
				var found = c.FindView(match);
				if (found != null)
					return found;
			}
			return null;
		}

		internal override void DispatchAttached()
		{
			base.DispatchAttached();
			foreach (var c in _children.ToArray())
				c.DispatchAttached();
		}

		internal override void DispatchDetached()
		{
			foreach (var c in _children.ToArray())
				c.DispatchDetached();
			base.DispatchDetached();
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }

			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height) { }

			public MarginLayoutParams(LayoutParams source) : base(source)
			{
				if (source is MarginLayoutParams m)
					SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
			}

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }

			public int MarginStart
			{
				// Start and end map to left and right whatever the layout direction, unlike
				// Android.
				get => LeftMargin;
				set => LeftMargin = value;
			}

			public int MarginEnd
			{
				get => RightMargin;
				set => RightMargin = value;
			}

			public void SetMargins(int left, int top, int right, int bottom)
			{
				LeftMargin = left;
				TopMargin = top;
				RightMargin = right;
				BottomMargin = bottom;
			}
		}
	}

	public interface IViewManager : IJavaObject
	{
	}
}
