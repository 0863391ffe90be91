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
		/// <summary>
		/// Raw and local coordinates are one pair here, so OffsetLocation moves RawX and RawY too,
		/// unlike Android, which leaves the raw values alone.
		/// </summary>
		public float RawX => _x;
		public float RawY => _y;
		public float GetX() => _x;
		public float GetY() => _y;
		public void OffsetLocation(float deltaX, float deltaY) { _x += deltaX; _y += deltaY; }
	}

	[Flags]
	public enum MetaKeyStates
	{
		None = 0,
	}

	public enum KeyEventActions
	{
		Down = 0,
		Up = 1,
	}

	public enum Keycode
	{
		Back = 4,
		Enter = 66,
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
		Vertical = 2,
	}

	public enum FocusSearchDirection
	{
		Down = 130,
	}

	public enum FeedbackConstants
	{
		LongPress = 0,
	}

	public enum LayoutDirection
	{
	}

	public enum TextAlignment
	{
		Gravity = 1,
		Center = 4,
	}

	public enum TextDirection
	{
		Locale = 5,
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
}

namespace Android.Views
{
	public sealed class ViewConfiguration : Java.Lang.Object
	{
		private ViewConfiguration() { }
		public static ViewConfiguration Get(Content.Context context) => new ViewConfiguration();
		/// <summary>
		/// Taken as 8 dp from the device density, where Android reads the touch slop from the
		/// platform's configuration.
		/// </summary>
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

		public bool OnTouchEvent(MotionEvent e)
		{
			switch (e.ActionMasked)
			{
				case MotionEventActions.Down:
					_down = MotionEvent.Obtain(e);
					return _listener.OnDown(e);
				case MotionEventActions.Up:
					// Reports a tap even after the finger moved, unlike Android, which gives no
					// single tap once a scroll has begun.
					var handled = _down != null && _listener.OnSingleTapUp(e);
					_down = null;
					return handled;
				case MotionEventActions.Move:
					// Distances run from the down point on every move and need no slop, whereas
					// Android reports the distance since the last scroll event.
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
	}
}
