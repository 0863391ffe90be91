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

	public class AccessibilityNodeInfo : Java.Lang.Object
	{
		public string ClassName { get; set; }
		public bool Clickable { get; set; }
		public bool Checked { get; set; }
		public string ContentDescription { get; set; }
		public string Text { get; set; }
	}

	public class AccessibilityEvent : Java.Lang.Object
	{
		public EventTypes EventType { get; set; }
	}
}
