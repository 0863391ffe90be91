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
		public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();

		public void SetContentView(int layoutResID)
		{
			_content.RemoveAllViews();
			LayoutInflater.From(Context).Inflate(layoutResID, _content, true);
		}

		public void SetContentView(View view) => SetContentView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

		public void SetContentView(View view, ViewGroup.LayoutParams @params)
		{
			_content.RemoveAllViews();
			// The view's own layout params win over the ones passed in this stub; Android adds the
			// view with the passed params.
			_content.AddView(view, view.LayoutParameters ?? @params);
		}

		public View FindViewById(int id) => DecorView.FindViewById(id);

		public T FindViewById<T>(int id) where T : View => DecorView.FindViewById(id) as T;

		public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
		public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
	}

	public class WindowManagerLayoutParams : ViewGroup.LayoutParams
	{
		public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
		public WindowManagerFlags Flags { get; set; }
		public SoftInput SoftInputMode { get; set; }
	}

	[Flags]
	public enum WindowManagerFlags
	{
		KeepScreenOn = 0x80,
		Fullscreen = 0x400,
		Secure = 0x2000,
		ShowWhenLocked = 0x80000,
		DismissKeyguard = 0x400000,
		TurnScreenOn = 0x200000,
	}

	[Flags]
	public enum SoftInput
	{
		StateVisible = 4,
		AdjustNothing = 0x30,
	}

	public enum WindowManagerTypes
	{
		Toast = 2005,
	}

	public enum WindowFeatures
	{
		NoTitle = 1,
	}

	public interface IWindowManager : IViewManager
	{
		Display DefaultDisplay { get; }
	}

	internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
	{
		public Display DefaultDisplay { get; } = new Display();
	}

	public class Display : Java.Lang.Object
	{
		internal Display() { }

		public void GetSize(Point outSize)
		{
			outSize.X = Device.DisplayMetrics.WidthPixels;
			outSize.Y = Device.DisplayMetrics.HeightPixels;
		}

	}

	public class ContextThemeWrapper : ContextWrapper
	{
		/// <summary>
		/// The theme resource is ignored in this stub, unlike Android, which applies that theme to
		/// the wrapped context.
		/// </summary>
		public ContextThemeWrapper(Context @base, int themeResId) : base(@base) { }
	}
}
