// Stand-in for Android.Views.Window and the window manager: a decor view holding the content frame.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.StandIn;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
	public class Window : Java.Lang.Object
	{
		private readonly FrameLayout _content;

		internal Window(Context context)
		{
			Context = context;
			_decor = new FrameLayout(context) { IsDecor = true };
			_content = new FrameLayout(context) { Id = Android.Resource.Id.Content };
			_decor.AddView(_content, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}

		public Context Context { get; }
		public View DecorView => _decor;
		private readonly FrameLayout _decor;
		internal ViewGroup ContentParent => _content;
		public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
		public SoftInput SoftInputMode => Attributes.SoftInputMode;
		public View CurrentFocus => Device.FocusedView?.RootView == DecorView ? Device.FocusedView : null;

		public void SetContentView(int layoutResID)
		{
			_content.RemoveAllViews();
			LayoutInflater.From(Context).Inflate(layoutResID, _content, true);
		}

		public void SetContentView(View view) => SetContentView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

		public void SetContentView(View view, ViewGroup.LayoutParams @params)
		{
			_content.RemoveAllViews();
			_content.AddView(view, view.LayoutParameters ?? @params);
		}

		public void AddContentView(View view, ViewGroup.LayoutParams @params) => _content.AddView(view, @params);

		public View FindViewById(int id) => DecorView.FindViewById(id);

		public T FindViewById<T>(int id) where T : View => DecorView.FindViewById(id) as T;

		public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
		public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
		public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
		public void SetLayout(int width, int height)
		{
			Attributes.Width = width;
			Attributes.Height = height;
		}
		public void SetGravity(GravityFlags gravity) => Attributes.Gravity = gravity;
		public void SetBackgroundDrawable(Drawable drawable) => DecorView.Background = drawable;
		public void SetStatusBarColor(Color color) => StatusBarColor = color;
		public Color StatusBarColor { get; set; }
	}

	public class WindowManagerLayoutParams : ViewGroup.LayoutParams
	{
		public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
		public WindowManagerFlags Flags { get; set; }
		public SoftInput SoftInputMode { get; set; }
		public GravityFlags Gravity { get; set; }
		public float DimAmount { get; set; }
		public int X { get; set; }
		public int Y { get; set; }
	}

	[Flags]
	public enum WindowManagerFlags
	{
		DimBehind = 0x2,
		NotFocusable = 0x8,
		NotTouchModal = 0x20,
		KeepScreenOn = 0x80,
		LayoutNoLimits = 0x200,
		Fullscreen = 0x400,
		ForceNotFullscreen = 0x800,
		Secure = 0x2000,
		ShowWhenLocked = 0x80000,
		DismissKeyguard = 0x400000,
		TurnScreenOn = 0x200000,
		TranslucentStatus = 0x4000000,
		DrawsSystemBarBackgrounds = int.MinValue,
	}

	[Flags]
	public enum SoftInput
	{
		StateUnspecified = 0,
		StateUnchanged = 1,
		StateHidden = 2,
		StateAlwaysHidden = 3,
		StateVisible = 4,
		StateAlwaysVisible = 5,
		AdjustUnspecified = 0,
		AdjustResize = 0x10,
		AdjustPan = 0x20,
		AdjustNothing = 0x30,
	}

	public enum WindowManagerTypes
	{
		Application = 2,
		Toast = 2005,
		SystemAlert = 2003,
		ApplicationOverlay = 2038,
	}

	public enum WindowFeatures
	{
		NoTitle = 1,
		ActionBar = 8,
	}

	public interface IWindowManager : IViewManager
	{
		Display DefaultDisplay { get; }
	}

	internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
	{
		public Display DefaultDisplay { get; } = new Display();
		public void AddView(View view, ViewGroup.LayoutParams @params) { }
		public void RemoveView(View view) { }
		public void UpdateViewLayout(View view, ViewGroup.LayoutParams @params) { }
	}

	public class Display : Java.Lang.Object
	{
		internal Display() { }

		public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
		public int Width => Device.DisplayMetrics.WidthPixels;
		public int Height => Device.DisplayMetrics.HeightPixels;

		public void GetSize(Point outSize)
		{
			outSize.X = Device.DisplayMetrics.WidthPixels;
			outSize.Y = Device.DisplayMetrics.HeightPixels;
		}


		public void GetMetrics(DisplayMetrics outMetrics) => outMetrics.SetTo(Device.DisplayMetrics);

	}

	public enum SurfaceOrientation
	{
		Rotation0 = 0,
		Rotation90 = 1,
		Rotation180 = 2,
		Rotation270 = 3,
	}

	public class ContextThemeWrapper : ContextWrapper
	{
		public ContextThemeWrapper(Context @base, int themeResId) : base(@base) { }

		public ContextThemeWrapper(Context @base, Content.Res.Resources.Theme theme) : base(@base) { }

		protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}
}
