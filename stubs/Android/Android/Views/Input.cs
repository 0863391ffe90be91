// Stand-in for Android.Views input types: motion and key events, gravity and menu enums.
using System;

namespace Android.Views
{
	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
		Outside = 4,
		PointerDown = 5,
		PointerUp = 6,
		Mask = 255,
	}

	public sealed class MotionEvent : Java.Lang.Object
	{
		private float _x, _y;

		private MotionEvent(long downTime, long eventTime, MotionEventActions action, float x, float y)
		{
			DownTime = downTime;
			EventTime = eventTime;
			Action = action;
			_x = x;
			_y = y;
		}

		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState) => new MotionEvent(downTime, eventTime, action, x, y);

		public static MotionEvent Obtain(MotionEvent other) => new MotionEvent(other.DownTime, other.EventTime, other.Action, other._x, other._y);

		public MotionEventActions Action { get; set; }
		public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
		public long DownTime { get; }
		public long EventTime { get; }
		public float RawX => _x;
		public float RawY => _y;
		public float GetX() => _x;
		public float GetY() => _y;
		public float GetX(int pointerIndex) => _x;
		public float GetY(int pointerIndex) => _y;
		public void OffsetLocation(float deltaX, float deltaY) { _x += deltaX; _y += deltaY; }
		public void Recycle() { }
	}

	[Flags]
	public enum MetaKeyStates
	{
		None = 0,
		ShiftOn = 1,
		AltOn = 2,
		CtrlOn = 0x1000,
	}

	public enum KeyEventActions
	{
		Down = 0,
		Up = 1,
		Multiple = 2,
	}

	public enum Keycode
	{
		Unknown = 0,
		Back = 4,
		Del = 67,
		Enter = 66,
		Tab = 61,
		Space = 62,
		DpadUp = 19,
		DpadDown = 20,
		Menu = 82,
		Search = 84,
		VolumeUp = 24,
		VolumeDown = 25,
		Camera = 27,
	}

	public class KeyEvent : Java.Lang.Object
	{
		public KeyEvent(KeyEventActions action, Keycode code)
		{
			Action = action;
			KeyCode = code;
		}

		public KeyEventActions Action { get; }
		public Keycode KeyCode { get; }
		public int RepeatCount => 0;
		public long EventTime => OS.SystemClock.UptimeMillis();
	}

	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0,
		Left = 3,
		Right = 5,
		Top = 48,
		Bottom = 80,
		CenterHorizontal = 1,
		CenterVertical = 16,
		Center = 17,
		FillHorizontal = 7,
		FillVertical = 112,
		Fill = 119,
		Start = 8388611,
		End = 8388613,
		ClipHorizontal = 8,
		ClipVertical = 128,
		RelativeLayoutDirection = 8388608,
	}

	[Flags]
	public enum ScrollAxis
	{
		None = 0,
		Horizontal = 1,
		Vertical = 2,
	}

	public enum FocusSearchDirection
	{
		Backward = 1,
		Forward = 2,
		Left = 17,
		Up = 33,
		Right = 66,
		Down = 130,
	}

	public enum FeedbackConstants
	{
		LongPress = 0,
		VirtualKey = 1,
		KeyboardTap = 3,
		ContextClick = 6,
	}

	public enum SoundEffects
	{
		Click = 0,
	}

	public enum LayerType
	{
		None = 0,
		Software = 1,
		Hardware = 2,
	}

	public enum ImportantForAccessibility
	{
		Auto = 0,
		Yes = 1,
		No = 2,
		NoHideDescendants = 4,
	}

	public enum LayoutDirection
	{
		Ltr = 0,
		Rtl = 1,
		Inherit = 2,
		Locale = 3,
	}

	public enum TextAlignment
	{
		Inherit = 0,
		Gravity = 1,
		TextStart = 2,
		TextEnd = 3,
		Center = 4,
		ViewStart = 5,
		ViewEnd = 6,
	}

	public enum TextDirection
	{
		Inherit = 0,
		FirstStrong = 1,
		AnyRtl = 2,
		Ltr = 3,
		Rtl = 4,
		Locale = 5,
	}

	[Flags]
	public enum SystemUiFlags
	{
		Visible = 0,
		LowProfile = 1,
		HideNavigation = 2,
		Fullscreen = 4,
		LightStatusBar = 8192,
		LayoutStable = 256,
		LayoutFullscreen = 1024,
		Immersive = 2048,
		ImmersiveSticky = 4096,
	}

	[Flags]
	public enum ShowAsAction
	{
		Never = 0,
		IfRoom = 1,
		Always = 2,
		WithText = 4,
		CollapseActionView = 8,
	}

	public class DragEvent : Java.Lang.Object
	{
		public DragAction Action { get; internal set; }
		public float GetX() => 0;
		public float GetY() => 0;
	}

	public enum DragAction
	{
		Started = 1,
		Location = 2,
		Drop = 3,
		Ended = 4,
		Entered = 5,
		Exited = 6,
	}
}

namespace Android.Views
{
	public sealed class ViewConfiguration : Java.Lang.Object
	{
		private ViewConfiguration() { }
		public static ViewConfiguration Get(Content.Context context) => new ViewConfiguration();
		public int ScaledTouchSlop => (int)(8 * StandIn.Device.DisplayMetrics.Density);
	}
}

namespace Android.Views
{
	/// <summary>Turns touch events into gestures: a down then up is a single tap; the host's taps give no flings or scrolls.</summary>
	public class GestureDetector : Java.Lang.Object
	{
		private readonly IOnGestureListener _listener;
		private MotionEvent _down;

		public GestureDetector(IOnGestureListener listener) { _listener = listener; }
		public GestureDetector(Content.Context context, IOnGestureListener listener) : this(listener) { }

		public bool IsLongpressEnabled { get; set; } = true;

		public bool OnTouchEvent(MotionEvent e)
		{
			switch (e.ActionMasked)
			{
				case MotionEventActions.Down:
					_down = MotionEvent.Obtain(e);
					return _listener.OnDown(e);
				case MotionEventActions.Up:
					var handled = _down != null && _listener.OnSingleTapUp(e);
					_down = null;
					return handled;
				case MotionEventActions.Move:
					return _down != null && _listener.OnScroll(_down, e, _down.GetX() - e.GetX(), _down.GetY() - e.GetY());
				default:
					_down = null;
					return false;
			}
		}

		public interface IOnGestureListener : Runtime.IJavaObject
		{
			bool OnDown(MotionEvent e);
			bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
			void OnLongPress(MotionEvent e);
			bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
			void OnShowPress(MotionEvent e);
			bool OnSingleTapUp(MotionEvent e);
		}

		public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
		{
			public virtual bool OnDown(MotionEvent e) => false;
			public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
			public virtual void OnLongPress(MotionEvent e) { }
			public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
			public virtual void OnShowPress(MotionEvent e) { }
			public virtual bool OnSingleTapUp(MotionEvent e) => false;
		}
	}
}
