// Stand-in for Android.Views.View: a view that keeps its state and raises its events; no drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Util;

namespace Android.Views
{
	/// <summary>
	/// Keeps a view's state, listeners and events and runs a plain measure and layout, but draws
	/// nothing; several methods below act more simply than Android's, as noted where they differ.
	/// </summary>
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	public enum MeasureSpecMode
	{
		Unspecified = 0,
		Exactly = 0x40000000,
		AtMost = unchecked((int)0x80000000),
	}

	public interface IViewParent : IJavaObject
	{
		IViewParent Parent { get; }
		void RequestDisallowInterceptTouchEvent(bool disallow);
	}

	public class View : Java.Lang.Object
	{
		private static int _nextGeneratedId = 1;
		private ViewGroup.LayoutParams _layoutParameters;
		private ViewStates _visibility;
		private bool _enabled = true;
		private int _id = NoId;
		private Drawable _background;

		public const int NoId = -1;
		public const int MeasuredStateMask = unchecked((int)0xff000000);
		public const int MeasuredHeightStateShift = 16;

		public View(Context context)
		{
			Context = context;
		}

		public View(Context context, IAttributeSet attrs) : this(context)
		{
			LayoutBuilder.ApplyViewAttributes(this, attrs);
		}

		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

		public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }

		public Context Context { get; internal set; }

		public Resources Resources => Context?.Resources ?? Resources.System;

		/// <summary>The id name from the layout file (or looked up from the numeric id), for FindViewById and the host.</summary>
		internal string IdName { get; set; }

		internal bool AttributesApplied { get; set; }

		public virtual int Id
		{
			get => _id;
			set
			{
				_id = value;
				IdName = ResourceTable.NameOf("id", value);
			}
		}

		public Java.Lang.Object Tag { get; set; }

		public virtual ViewStates Visibility
		{
			get => _visibility;
			set
			{
				if (_visibility == value)
					return;
				_visibility = value;
				OnVisibilityChanged(this, value);
			}
		}

		public bool IsShown
		{
			get
			{
				for (View v = this; v != null; v = v.Parent as View)
					if (v.Visibility != ViewStates.Visible)
						return false;
				return IsAttachedToWindow;
			}
		}

		public virtual bool Enabled
		{
			get => _enabled;
			set => _enabled = value;
		}

		public virtual bool Clickable { get; set; }
		public virtual bool LongClickable { get; set; }
		public virtual bool Focusable { get; set; }
		public bool FocusableInTouchMode { get; set; }
		public virtual bool Activated { get; set; }
		public virtual bool NestedScrollingEnabled { get; set; }
		public bool IsFocused => Device.FocusedView == this;
		public virtual bool HasFocus => IsFocused;
		public bool IsAttachedToWindow { get; private set; }
		public bool IsLayoutRequested { get; internal set; }
		public Java.Lang.ICharSequence ContentDescriptionFormatted { get; set; }

		public string ContentDescription
		{
			get => ContentDescriptionFormatted?.ToString();
			set => ContentDescriptionFormatted = value == null ? null : new Java.Lang.String(value);
		}

		public int LabelFor { get; set; } = NoId;
		public int DrawingCacheBackgroundColor { get; set; }

		public bool CallOnClick()
		{
			if (_clickListener == null && _click == null)
				return false;
			_clickListener?.OnClick(this);
			_click?.Invoke(this, EventArgs.Empty);
			return true;
		}

		public static int CombineMeasuredStates(int curState, int newState) => curState | newState;

		public virtual bool HasNestedScrollingParent => false;
		public virtual bool StartNestedScroll(ScrollAxis axes) => false;
		public virtual void StopNestedScroll() { }
		public virtual bool DispatchNestedScroll(int dxConsumed, int dyConsumed, int dxUnconsumed, int dyUnconsumed, int[] offsetInWindow) => false;
		public virtual bool DispatchNestedPreScroll(int dx, int dy, int[] consumed, int[] offsetInWindow) => false;
		public virtual bool DispatchNestedFling(float velocityX, float velocityY, bool consumed) => false;
		public virtual bool DispatchNestedPreFling(float velocityX, float velocityY) => false;
		public LayoutDirection LayoutDirection { get; set; }
		public TextAlignment TextAlignment { get; set; }
		public TextDirection TextDirection { get; set; }
		public float Alpha { get; set; } = 1;
		public float TranslationX { get; set; }
		public float TranslationY { get; set; }
		public float Elevation { get; set; }
		public float GetX() => Left + TranslationX;
		public float GetY() => Top + TranslationY;
		public void SetX(float x) => TranslationX = x - Left;
		public void SetY(float y) => TranslationY = y - Top;
		public int ScrollX { get; set; }
		public int ScrollY { get; set; }
		public int MinimumHeight { get; set; }
		protected int SuggestedMinimumHeight => Math.Max(MinimumHeight, Background?.MinimumHeight ?? 0);
		protected int SuggestedMinimumWidth => Math.Max(MinimumWidth, Background?.MinimumWidth ?? 0);
		public int MinimumWidth { get; set; }
		public int Left { get; private set; }
		public int Top { get; set; }
		public int Right { get; private set; }
		public int Bottom { get; private set; }
		public int Width => Right - Left;
		public int Height => Bottom - Top;
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }
		/// <summary>
		/// Always 0 in this stub; Android reports the too-small state bits of the measured width
		/// and height.
		/// </summary>
		public int MeasuredState => 0;
		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }
		/// <summary>
		/// Ignores layout direction, as SetPaddingRelative also does; Android swaps start and end
		/// for right-to-left layouts.
		/// </summary>
		public int PaddingStart => PaddingLeft;
		public global::Android.Animation.StateListAnimator StateListAnimator { get; set; }
		public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();
		public virtual IViewParent Parent { get; internal set; }

		public View RootView
		{
			get
			{
				View v = this;
				while (v.Parent is View p)
					v = p;
				return v;
			}
		}

		/// <summary>
		/// Android returns null while the view is not attached; this stub always gives the default
		/// display.
		/// </summary>
		public Display Display => Device.WindowManager.DefaultDisplay;

		/// <summary>
		/// Gives a new Binder on each read while attached, where Android returns the window's one
		/// token.
		/// </summary>
		public IBinder WindowToken => IsAttachedToWindow ? new Binder() : null;

		public virtual ViewGroup.LayoutParams LayoutParameters
		{
			get => _layoutParameters;
			set
			{
				_layoutParameters = value;
				RequestLayout();
			}
		}

		public Drawable Background
		{
			get => _background;
			set => _background = value;
		}

		public Drawable Foreground { get; set; }

		public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
		public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : ResourceTable.Drawable(resid);
		public void SetBackgroundDrawable(Drawable d) => Background = d;
		public void SetPadding(int left, int top, int right, int bottom)
		{
			PaddingLeft = left;
			PaddingTop = top;
			PaddingRight = right;
			PaddingBottom = bottom;
		}
		public void SetPaddingRelative(int start, int top, int end, int bottom) => SetPadding(start, top, end, bottom);
		public void SetMinimumHeight(int h) => MinimumHeight = h;
		public void SetMinimumWidth(int w) => MinimumWidth = w;
		public void SetOnClickListener(IOnClickListener l)
		{
			_clickListener = l;
			_click = null;
			Clickable = true;
		}
		public void SetOnTouchListener(IOnTouchListener l) => _touchListener = l;

		/// <summary>A long press opens the context menu the listener builds; picks go to the activity's OnContextItemSelected.</summary>
		public void SetOnCreateContextMenuListener(IOnCreateContextMenuListener l)
		{
			// Each call adds another long-click handler, and a null listener fails only at the
			// long press; Android keeps a single listener and accepts null.
			LongClick += (s, e) =>
			{
				var activity = Context?.FindActivity();
				var menu = new ContextMenu(Context);
				l.OnCreateContextMenu(menu, this, ContextMenuInfoFor(e));
				if (menu.Size() > 0)
					Device.OpenMenu = new PopupMenuState(menu, item => activity?.DispatchContextItemSelected(item) ?? false, null);
			};
		}

		internal virtual IContextMenuContextMenuInfo ContextMenuInfoFor(LongClickEventArgs e) => null;

		public interface IOnCreateContextMenuListener : IJavaObject
		{
			void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo);
		}

		private IOnClickListener _clickListener;
		private IOnLongClickListener _longClickListener;
		private IOnTouchListener _touchListener;
		private IOnFocusChangeListener _focusListener;
		private IOnKeyListener _keyListener;
		private readonly List<IOnLayoutChangeListener> _layoutListeners = new List<IOnLayoutChangeListener>();
		private readonly List<IOnAttachStateChangeListener> _attachListeners = new List<IOnAttachStateChangeListener>();
		private EventHandler _click;
		private EventHandler<LongClickEventArgs> _longClick;

		public event EventHandler Click
		{
			add { _click += value; _clickListener = null; Clickable = true; }
			remove { _click -= value; }
		}

		public event EventHandler<LongClickEventArgs> LongClick
		{
			add { _longClick += value; LongClickable = true; }
			remove { _longClick -= value; }
		}

		public event EventHandler<TouchEventArgs> Touch;
		public event EventHandler<FocusChangeEventArgs> FocusChange;
		public event EventHandler<KeyEventArgs> KeyPress;
		public event EventHandler<LayoutChangeEventArgs> LayoutChange;
		public event EventHandler<ViewAttachedToWindowEventArgs> ViewAttachedToWindow;
		public event EventHandler<ViewDetachedFromWindowEventArgs> ViewDetachedFromWindow;
		public event EventHandler<ScrollChangeEventArgs> ScrollChange;

		/// <summary>True when a tap on this view does something (the host looks for these).</summary>
		internal bool HasClickHandler => _click != null || _clickListener != null;

		public virtual bool PerformClick()
		{
			// Android runs the click listener even for a disabled view, because its enabled check
			// is in touch handling; this stub returns false when disabled, and PerformLongClick
			// does the same.
			if (!Enabled)
				return false;
			var handled = false;
			if (_clickListener != null)
			{
				_clickListener.OnClick(this);
				handled = true;
			}
			if (_click != null)
			{
				_click(this, EventArgs.Empty);
				handled = true;
			}
			return handled;
		}

		public virtual bool PerformLongClick()
		{
			if (!Enabled)
				return false;
			var handled = _longClickListener?.OnLongClick(this) ?? false;
			if (_longClick != null)
			{
				var args = new LongClickEventArgs(true);
				_longClick(this, args);
				handled |= args.Handled;
			}
			return handled;
		}

		public virtual bool DispatchTouchEvent(MotionEvent e)
		{
			if (_touchListener != null && Enabled && _touchListener.OnTouch(this, e))
				return true;
			if (Touch != null)
			{
				var args = new TouchEventArgs(true, e);
				Touch(this, args);
				if (args.Handled)
					return true;
			}
			return OnTouchEvent(e);
		}

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			// Any Up counts as a click here, without the preceding Down, pressed state or
			// long-press timing that Android uses.
			if (e.Action == MotionEventActions.Up && (Clickable || HasClickHandler))
				return PerformClick();
			return Clickable;
		}

		public virtual bool OnInterceptTouchEvent(MotionEvent e) => false;

		public virtual bool DispatchKeyEvent(KeyEvent e)
		{
			// Unlike Android, the key listener runs even when the view is disabled, and below, any
			// action other than Down goes to OnKeyUp.
			if (_keyListener != null && _keyListener.OnKey(this, e.KeyCode, e))
				return true;
			if (KeyPress != null)
			{
				var args = new KeyEventArgs(true, e.KeyCode, e);
				KeyPress(this, args);
				if (args.Handled)
					return true;
			}
			return e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
		}

		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;
		public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;

		public bool RequestFocus() => RequestFocus(FocusSearchDirection.Down);

		public bool RequestFocusFromTouch() => RequestFocus();

		public virtual bool RequestFocus(FocusSearchDirection direction)
		{
			// Ignores visibility and Enabled, which Android checks, and lets any EditText take
			// focus.
			if (!Focusable && !FocusableInTouchMode && !(this is Widget.EditText))
				return false;
			Device.SetFocus(this);
			return true;
		}

		public virtual void ClearFocus()
		{
			if (IsFocused)
				Device.SetFocus(null);
		}

		internal void RaiseFocusChange(bool hasFocus)
		{
			OnFocusChanged(hasFocus, FocusSearchDirection.Down, null);
			_focusListener?.OnFocusChange(this, hasFocus);
			FocusChange?.Invoke(this, new FocusChangeEventArgs(true, hasFocus));
		}

		protected virtual void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect) { }

		public virtual View FindFocus() => IsFocused ? this : null;

		public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

		public View FindViewById(int id)
		{
			if (id == NoId)
				return null;
			var names = ResourceTable.NamesOf("id", id);
			return FindView(v => v._id == id || (v.IdName != null && names.Contains(v.IdName)));
		}

		internal virtual View FindView(Predicate<View> match) => match(this) ? this : null;

		/// <summary>
		/// Ids start at 0x00F00001 here; Android counts from 1.
		/// </summary>
		public static int GenerateViewId() => 0x00F00000 + _nextGeneratedId++;

		public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

		public bool Post(Action action)
		{
			Device.Loop.Post(action, TimeSpan.Zero, this);
			return true;
		}

		public void Invalidate() { }
		public void ForceLayout() => IsLayoutRequested = true;
		public void BringToFront() { }
		public void ScrollBy(int x, int y) { ScrollX += x; ScrollY += y; }
		public bool PerformHapticFeedback(FeedbackConstants feedback) => true;
		public void StartAnimation(Android.Views.Animations.Animation animation)
		{
			Animation = animation;
			animation?.RunTo(this);
		}
		public void ClearAnimation() => Animation = null;
		public Android.Views.Animations.Animation Animation { get; set; }

		public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

		/// <summary>As Android: the request goes up the parents until one already has one; a window's root asks the device for a pass.</summary>
		public virtual void RequestLayout()
		{
			IsLayoutRequested = true;
			if (!(Parent is View p))
				Device.RequestLayout();
			else if (!p.IsLayoutRequested)
				p.RequestLayout();
		}

		/// <summary>
		/// Android caches measure results and throws when OnMeasure does not call
		/// SetMeasuredDimension; this stub only forwards the call.
		/// </summary>
		public void Measure(int widthMeasureSpec, int heightMeasureSpec)
		{
			OnMeasure(widthMeasureSpec, heightMeasureSpec);
		}

		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			var natural = NaturalSize();
			SetMeasuredDimension(Fit(Math.Max(natural.width, SuggestedMinimumWidth), widthMeasureSpec), Fit(Math.Max(natural.height, SuggestedMinimumHeight), heightMeasureSpec));
		}

		/// <summary>The size the view wants (text views: their text; others: their padding).</summary>
		internal virtual (int width, int height) NaturalSize() => (PaddingLeft + PaddingRight, PaddingTop + PaddingBottom);

		internal static int Fit(int size, int measureSpec)
		{
			var specSize = MeasureSpec.GetSize(measureSpec);
			switch (MeasureSpec.GetMode(measureSpec))
			{
				case MeasureSpecMode.Exactly: return specSize;
				case MeasureSpecMode.AtMost: return Math.Min(size, specSize);
				default: return size;
			}
		}

		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
		}

		/// <summary>
		/// Ignores childMeasuredState and never sets the too-small bit that Android adds when an
		/// AtMost size is clipped.
		/// </summary>
		public static int ResolveSizeAndState(int size, int measureSpec, int childMeasuredState)
		{
			var specSize = MeasureSpec.GetSize(measureSpec);
			switch (MeasureSpec.GetMode(measureSpec))
			{
				case MeasureSpecMode.Exactly: return specSize;
				case MeasureSpecMode.AtMost: return Math.Min(size, specSize);
				default: return size;
			}
		}

		public void Layout(int l, int t, int r, int b)
		{
			var changed = l != Left || t != Top || r != Right || b != Bottom;
			int ol = Left, ot = Top, or = Right, ob = Bottom;
			Left = l; Top = t; Right = r; Bottom = b;
			IsLayoutRequested = false;
			if (changed)
				OnSizeChanged(r - l, b - t, or - ol, ob - ot);
			OnLayout(changed, l, t, r, b);
			if (changed)
			{
				foreach (var listener in _layoutListeners.ToArray())
					listener.OnLayoutChange(this, l, t, r, b, ol, ot, or, ob);
				LayoutChange?.Invoke(this, new LayoutChangeEventArgs(l, t, r, b, ol, ot, or, ob));
			}
		}


		protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
		protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
		protected virtual void OnDraw(Canvas canvas) { }
		protected virtual void OnFinishInflate() { }
		internal void FinishInflate() => OnFinishInflate();
		protected virtual void OnVisibilityChanged(View changedView, ViewStates visibility) { }

		protected virtual void OnAttachedToWindow() { }
		protected virtual void OnDetachedFromWindow() { }

		internal virtual void DispatchAttached()
		{
			if (IsAttachedToWindow)
				return;
			IsAttachedToWindow = true;
			OnAttachedToWindow();
			foreach (var l in _attachListeners.ToArray())
				l.OnViewAttachedToWindow(this);
			ViewAttachedToWindow?.Invoke(this, new ViewAttachedToWindowEventArgs(this));
		}

		internal virtual void DispatchDetached()
		{
			if (!IsAttachedToWindow)
				return;
			IsAttachedToWindow = false;
			if (IsFocused)
			{
				Device.SetFocus(null);
				Device.KeyboardShown = false;
			}
			OnDetachedFromWindow();
			foreach (var l in _attachListeners.ToArray())
				l.OnViewDetachedFromWindow(this);
			ViewDetachedFromWindow?.Invoke(this, new ViewDetachedFromWindowEventArgs(this));
		}

		public void GetLocationOnScreen(int[] location)
		{
			// Adds each parent's position but not its scroll offset or the window's position,
			// which Android both counts.
			location[0] = (int)GetX();
			location[1] = (int)GetY();
			for (var p = Parent as View; p != null; p = p.Parent as View)
			{
				location[0] += (int)p.GetX();
				location[1] += (int)p.GetY();
			}
		}

		public bool GetGlobalVisibleRect(Rect r)
		{
			var loc = new int[2];
			GetLocationOnScreen(loc);
			// Android clips the rectangle to the parents and returns whether anything is left;
			// here it is not clipped and the result is IsShown.
			r.Set(loc[0], loc[1], loc[0] + Width, loc[1] + Height);
			return IsShown;
		}


		public void GetWindowVisibleDisplayFrame(Rect r)
		{
			// The whole display, without removing the system bars or keyboard as Android does.
			var m = Device.DisplayMetrics;
			r.Set(0, 0, m.WidthPixels, m.HeightPixels);
		}


		internal void Own(ViewGroup parent) => Parent = parent;

		public override string ToString() => GetType().Name + (IdName != null ? "#" + IdName : "");

		public interface IOnClickListener : IJavaObject
		{
			void OnClick(View v);
		}

		public interface IOnLongClickListener : IJavaObject
		{
			bool OnLongClick(View v);
		}

		public interface IOnTouchListener : IJavaObject
		{
			bool OnTouch(View v, MotionEvent e);
		}

		public interface IOnFocusChangeListener : IJavaObject
		{
			void OnFocusChange(View v, bool hasFocus);
		}

		public interface IOnKeyListener : IJavaObject
		{
			bool OnKey(View v, Keycode keyCode, KeyEvent e);
		}

		public interface IOnLayoutChangeListener : IJavaObject
		{
			void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom);
		}

		public interface IOnAttachStateChangeListener : IJavaObject
		{
			void OnViewAttachedToWindow(View attachedView);
			void OnViewDetachedFromWindow(View detachedView);
		}

		public static class MeasureSpec
		{
			private const int ModeMask = unchecked((int)0xC0000000);

			public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);
			public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;
			public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);
		}

		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
			public bool Handled { get; set; }
			public MotionEvent Event { get; }
		}

		public class LongClickEventArgs : EventArgs
		{
			public LongClickEventArgs(bool handled) { Handled = handled; }
			public bool Handled { get; set; }
		}

		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs(bool handled, bool hasFocus) { Handled = handled; HasFocus = hasFocus; }
			public bool Handled { get; set; }
			public bool HasFocus { get; }
		}

		public class KeyEventArgs : EventArgs
		{
			public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
			public bool Handled { get; set; }
			public Keycode KeyCode { get; }
			public KeyEvent Event { get; }
		}

		public class LayoutChangeEventArgs : EventArgs
		{
			public LayoutChangeEventArgs(int l, int t, int r, int b, int ol, int ot, int or, int ob)
			{
				Left = l; Top = t; Right = r; Bottom = b; OldLeft = ol; OldTop = ot; OldRight = or; OldBottom = ob;
			}
			public int Left { get; }
			public int Top { get; }
			public int Right { get; }
			public int Bottom { get; }
			public int OldLeft { get; }
			public int OldTop { get; }
			public int OldRight { get; }
			public int OldBottom { get; }
		}

		public class ViewAttachedToWindowEventArgs : EventArgs
		{
			public ViewAttachedToWindowEventArgs(View v) { AttachedView = v; }
			public View AttachedView { get; }
		}

		public class ViewDetachedFromWindowEventArgs : EventArgs
		{
			public ViewDetachedFromWindowEventArgs(View v) { DetachedView = v; }
			public View DetachedView { get; }
		}

		public class ScrollChangeEventArgs : EventArgs
		{
		}
	}
}
