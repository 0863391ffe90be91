// Stand-in for Android.Views.Accessibility: node info and event types, kept but not announced.
using System;

namespace Android.Views.Accessibility
{
	[Flags]
	public enum EventTypes
	{
		ViewClicked = 1,
		ViewFocused = 8,
		ViewSelected = 4,
		WindowStateChanged = 32,
		Announcement = 16384,
	}
}
