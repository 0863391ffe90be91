// Stand-in for the Firebase Messaging/Iid bindings: no Google services on the stand-in device, so no token and no messages arrive.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Messaging
{
	public class FirebaseMessagingService : Service
	{
		public virtual void OnMessageReceived(RemoteMessage message) { }
		public virtual void OnNewToken(string token) { }
		public override IBinder OnBind(Intent intent) => null;
	}

	public class RemoteMessage : Java.Lang.Object
	{
		public RemoteMessage(IDictionary<string, string> data, Notification notification = null)
		{
			Data = data ?? new Dictionary<string, string>();
			_notification = notification;
		}

		private readonly Notification _notification;
		public IDictionary<string, string> Data { get; }
		public string From { get; set; }
		public Notification GetNotification() => _notification;

		public class Notification : Java.Lang.Object
		{
			public string Title { get; set; }
			public string Body { get; set; }
		}
	}
}

namespace Firebase.Iid
{
	public class FirebaseInstanceIdService : Service
	{
		public virtual void OnTokenRefresh() { }
		public override IBinder OnBind(Intent intent) => null;
	}

	public class FirebaseInstanceId : Java.Lang.Object
	{
		public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
		public string Token => null;
		public string Id => null;
	}
}
