// Stand-in for Android.App services, notifications, pending intents and the action bar: notifications are recorded on the device for the host.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Views;

namespace Android.App
{
	public abstract class Service : ContextWrapper
	{
		protected Service() : base(null) { }
		public virtual void OnCreate() { }
	}

	public class Notification : Java.Lang.Object
	{
		public string Title { get; set; }
		public string Text { get; set; }
		public string ChannelId { get; set; }
		public PendingIntent ContentIntent { get; set; }
		public int Id { get; internal set; }
		internal bool AutoCancel { get; set; }
	}

	public enum NotificationImportance
	{
		Default = 3,
		Max = 5,
	}

	public enum NotificationPriority
	{
		Max = 2,
	}

	public class NotificationChannel : Java.Lang.Object
	{
		public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
		public string Id { get; }
		public string Name { get; }
		public NotificationImportance Importance { get; set; }
		public string Description { get; set; }
		public void EnableLights(bool lights) { }
	}

	public class NotificationManager : Java.Lang.Object
	{
		internal static readonly NotificationManager Instance = new NotificationManager();

		/// <summary>
		/// Channels are not kept and a notification's ChannelId is never checked. From Android 8, a
		/// notification posted to a channel that was never created is not shown.
		/// </summary>
		public void CreateNotificationChannel(NotificationChannel channel) { }

		public void Notify(int id, Notification notification)
		{
			notification.Id = id;
			Device.Notifications.RemoveAll(n => n.Id == id);
			Device.Notifications.Add(notification);
		}

		public void Cancel(int id) => Device.Notifications.RemoveAll(n => n.Id == id);
	}

	[Flags]
	public enum PendingIntentFlags
	{
		CancelCurrent = 0x10000000,
		Immutable = 0x04000000,
		Mutable = 0x02000000,
	}

	/// <summary>An intent to run later: Send starts it (the host's notification tap).</summary>
	public sealed class PendingIntent : Java.Lang.Object
	{
		private PendingIntent(Context context, Intent intent) { Context = context; Intent = intent; }
		internal Context Context { get; }
		public Intent Intent { get; }
		/// <summary>
		/// The request code and flags are ignored, so each call makes a new object. Android returns
		/// one shared pending intent for equal intents and request codes, and applies the flags.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent);
		public void Send() => Context.StartActivity(Intent);
	}

	[Flags]
	public enum ActionBarDisplayOptions
	{
		ShowHome = 2,
		HomeAsUp = 4,
		ShowTitle = 8,
	}

	/// <summary>The action bar's state: title, subtitle, home-as-up, custom view.</summary>
	public class ActionBar : Java.Lang.Object
	{
		private readonly Activity _activity;
		private string _title;

		internal ActionBar(Activity activity) { _activity = activity; }

		public virtual string Title
		{
			get => _title ?? _activity?.Title;
			set => _title = value;
		}

		public virtual string Subtitle { get; set; }
		public virtual ActionBarDisplayOptions DisplayOptions { get; set; } = ActionBarDisplayOptions.ShowTitle | ActionBarDisplayOptions.ShowHome;
		public virtual Context ThemedContext => _activity;
		public bool HomeAsUp => (DisplayOptions & ActionBarDisplayOptions.HomeAsUp) != 0;
		public virtual void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => Flag(ActionBarDisplayOptions.HomeAsUp, showHomeAsUp);
		public virtual void SetBackgroundDrawable(Graphics.Drawables.Drawable d) { }

		private void Flag(ActionBarDisplayOptions flag, bool on) => DisplayOptions = on ? DisplayOptions | flag : DisplayOptions & ~flag;
	}
}

namespace Android.App
{
	public enum DialogFragmentStyle
	{
		NoTitle = 1,
	}
}
