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
		protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public virtual void OnCreate() { }
		public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
		public virtual void OnDestroy() { }
		public abstract IBinder OnBind(Intent intent);
		public void StopSelf() { }
		public Application Application => Device.EnsureApplication();
	}

	public enum StartCommandResult
	{
		StickyCompatibility = 0,
		Sticky = 1,
		NotSticky = 2,
		RedeliverIntent = 3,
	}

	[Flags]
	public enum StartCommandFlags
	{
		Redelivery = 1,
		Retry = 2,
	}

	public class Notification : Java.Lang.Object
	{
		public string Title { get; set; }
		public string Text { get; set; }
		public string ChannelId { get; set; }
		public PendingIntent ContentIntent { get; set; }
		public int Id { get; internal set; }
	}

	public enum NotificationImportance
	{
		None = 0,
		Min = 1,
		Low = 2,
		Default = 3,
		High = 4,
		Max = 5,
	}

	public enum NotificationPriority
	{
		Min = -2,
		Low = -1,
		Default = 0,
		High = 1,
		Max = 2,
	}

	public class NotificationChannel : Java.Lang.Object
	{
		public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
		public NotificationChannel(string id, Java.Lang.ICharSequence name, NotificationImportance importance) : this(id, name?.ToString(), importance) { }
		public string Id { get; }
		public string Name { get; }
		public NotificationImportance Importance { get; set; }
		public string Description { get; set; }
		public void EnableLights(bool lights) { }
	}

	public class NotificationManager : Java.Lang.Object
	{
		internal static readonly NotificationManager Instance = new NotificationManager();

		public void CreateNotificationChannel(NotificationChannel channel) { }

		public void Notify(int id, Notification notification)
		{
			notification.Id = id;
			Device.Notifications.RemoveAll(n => n.Id == id);
			Device.Notifications.Add(notification);
		}

		public void Notify(string tag, int id, Notification notification) => Notify(id, notification);
		public void Cancel(int id) => Device.Notifications.RemoveAll(n => n.Id == id);
		public void CancelAll() => Device.Notifications.Clear();
	}

	[Flags]
	public enum PendingIntentFlags
	{
		OneShot = 0x40000000,
		NoCreate = 0x20000000,
		CancelCurrent = 0x10000000,
		UpdateCurrent = 0x08000000,
		Immutable = 0x04000000,
		Mutable = 0x02000000,
	}

	/// <summary>An intent to run later: Send starts it (the host's notification tap).</summary>
	public sealed class PendingIntent : Java.Lang.Object
	{
		private PendingIntent(Context context, Intent intent) { Context = context; Intent = intent; }
		internal Context Context { get; }
		public Intent Intent { get; }
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent);
		public void Send() => Context.StartActivity(Intent);
	}

	[Flags]
	public enum ActionBarDisplayOptions
	{
		UseLogo = 1,
		ShowHome = 2,
		HomeAsUp = 4,
		ShowTitle = 8,
		ShowCustom = 16,
	}

	/// <summary>The action bar's state: title, subtitle, home-as-up, custom view.</summary>
	public class ActionBar : Java.Lang.Object
	{
		private readonly Activity _activity;
		private string _title;

		internal ActionBar(Activity activity) { _activity = activity; }

		protected ActionBar() { }

		public virtual string Title
		{
			get => _title ?? _activity?.Title;
			set => _title = value;
		}

		public virtual string Subtitle { get; set; }
		public virtual bool IsShowing { get; private set; } = true;
		public virtual View CustomView { get; private set; }
		public virtual ActionBarDisplayOptions DisplayOptions { get; set; } = ActionBarDisplayOptions.ShowTitle | ActionBarDisplayOptions.ShowHome;
		public virtual float Elevation { get; set; }
		public virtual Context ThemedContext => _activity;
		public bool HomeAsUp => (DisplayOptions & ActionBarDisplayOptions.HomeAsUp) != 0;
		public virtual void SetTitle(int resId) => Title = _activity.GetString(resId);
		public virtual void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => Flag(ActionBarDisplayOptions.HomeAsUp, showHomeAsUp);
		public virtual void SetDisplayShowTitleEnabled(bool showTitle) => Flag(ActionBarDisplayOptions.ShowTitle, showTitle);
		public virtual void SetDisplayShowCustomEnabled(bool showCustom) => Flag(ActionBarDisplayOptions.ShowCustom, showCustom);
		public virtual void SetDisplayShowHomeEnabled(bool showHome) => Flag(ActionBarDisplayOptions.ShowHome, showHome);
		public virtual void SetHomeButtonEnabled(bool enabled) { }
		public virtual void SetHomeAsUpIndicator(int resId) { }
		public virtual void SetHomeAsUpIndicator(Graphics.Drawables.Drawable indicator) { }
		public virtual void SetIcon(int resId) { }
		public virtual void SetBackgroundDrawable(Graphics.Drawables.Drawable d) { }
		public virtual void SetCustomView(View view) => CustomView = view;
		public virtual void SetCustomView(int resId) => CustomView = LayoutInflater.From(_activity).Inflate(resId, null);
		public virtual void SetCustomView(View view, ViewGroup.LayoutParams layoutParams) => CustomView = view;
		public virtual void Show() => IsShowing = true;
		public virtual void Hide() => IsShowing = false;

		private void Flag(ActionBarDisplayOptions flag, bool on) => DisplayOptions = on ? DisplayOptions | flag : DisplayOptions & ~flag;
	}
}

namespace Android.App
{
	public enum DialogFragmentStyle
	{
		Normal = 0,
		NoTitle = 1,
		NoFrame = 2,
		NoInput = 3,
	}
}
