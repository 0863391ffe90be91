// Stand-in for Android.Views.InputMethods: the soft keyboard is only a shown/hidden flag the host prints.
using System;
using Android.OS;
using Android.StandIn;

namespace Android.Views.InputMethods
{
	[Flags]
	public enum ImeAction
	{
		ImeNull = 0,
		Unspecified = 0,
		None = 1,
		Go = 2,
		Search = 3,
		Send = 4,
		Next = 5,
		Done = 6,
		Previous = 7,
		ImeMaskAction = 255,
		NoExtractUi = 0x10000000,
		ImeFlagNoExtractUi = 0x10000000,
		ImeFlagNavigateNext = 0x8000000,
		ImeFlagNoFullscreen = 0x2000000,
	}

	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0,
		ImplicitOnly = 1,
		NotAlways = 2,
	}

	[Flags]
	public enum ShowFlags
	{
		None = 0,
		Implicit = 1,
		Forced = 2,
	}

	[Flags]
	public enum ShowSoftInputFlags
	{
		None = 0,
		Implicit = 1,
		Forced = 2,
	}

	public class InputMethodManager : Java.Lang.Object
	{
		internal static readonly InputMethodManager Instance = new InputMethodManager();

		public bool IsActive => Device.KeyboardShown;
		public bool IsAcceptingText => Device.KeyboardShown;

		public bool ShowSoftInput(View view, ShowFlags flags)
		{
			Device.KeyboardShown = true;
			return true;
		}

		public bool ShowSoftInput(View view, ShowSoftInputFlags flags) => ShowSoftInput(view, ShowFlags.None);

		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
		{
			var was = Device.KeyboardShown;
			Device.KeyboardShown = false;
			return was;
		}

		public bool HideSoftInputFromWindow(IBinder windowToken, int flags) => HideSoftInputFromWindow(windowToken, (HideSoftInputFlags)flags);

		public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => Device.KeyboardShown = !Device.KeyboardShown;

		public void ToggleSoftInput(int showFlags, int hideFlags) => Device.KeyboardShown = !Device.KeyboardShown;

	}

	public class EditorInfo : Java.Lang.Object
	{
		public ImeAction ImeOptions { get; set; }
		public Text.InputTypes InputType { get; set; }
	}
}
