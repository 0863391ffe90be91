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
		Go = 2,
		Search = 3,
		Send = 4,
		Next = 5,
		Done = 6,
		ImeMaskAction = 255,
		NoExtractUi = 0x10000000,
		ImeFlagNoExtractUi = 0x10000000,
		ImeFlagNavigateNext = 0x8000000,
	}

	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0,
	}

	[Flags]
	public enum ShowFlags
	{
		Implicit = 1,
	}

	public class InputMethodManager : Java.Lang.Object
	{
		internal static readonly InputMethodManager Instance = new InputMethodManager();

		public bool IsAcceptingText => Device.KeyboardShown;

		/// <summary>
		/// Gives true for any view, unlike Android, which refuses a view that is not the focused
		/// one.
		/// </summary>
		public bool ShowSoftInput(View view, ShowFlags flags)
		{
			Device.KeyboardShown = true;
			return true;
		}

		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
		{
			var was = Device.KeyboardShown;
			Device.KeyboardShown = false;
			return was;
		}

		public bool HideSoftInputFromWindow(IBinder windowToken, int flags) => HideSoftInputFromWindow(windowToken, (HideSoftInputFlags)flags);

	}
}
