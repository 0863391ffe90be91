// Stand-in for the Firebase Messaging/Iid bindings: the device gets one push token per run; no Google services deliver to it, so a message arrives only when the host or a test delivers one (Android.StandIn.Push.Deliver).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Messaging
{
	public class FirebaseMessagingService : Service
	{
		public virtual void OnMessageReceived(RemoteMessage message) { }
		public virtual void OnNewToken(string token) { }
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
	}

	public class FirebaseInstanceId : Java.Lang.Object
	{
		public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
		private readonly Lazy<string> _token = new Lazy<string>(() => Guid.NewGuid().ToString("N"));
		public string Token => _token.Value;
	}
}

namespace Android.StandIn
{
	/// <summary>A push message from the stand-in's "server": handed, on the UI loop, to the app's messaging service (a [Service] FirebaseMessagingService with the MESSAGING_EVENT intent filter; the app assembly's own one first, as the merged manifest would pick it).</summary>
	public static class Push
	{
		public const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

		/// <summary>Delivers a data message; false when the app declares no messaging service.</summary>
		public static bool Deliver(IDictionary<string, string> data, string from = null)
		{
			var serviceType = ServiceTypes().FirstOrDefault();
			if (serviceType == null)
				return false;
			Device.Loop.Send(_ =>
			{
				try
				{
					var service = (Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(serviceType, true);
					service.Attach(Device.EnsureApplication());
					service.OnCreate();
					service.OnMessageReceived(new Firebase.Messaging.RemoteMessage(new Dictionary<string, string>(data ?? new Dictionary<string, string>())) { From = from });
				}
				catch (Exception e)
				{
					Device.ReportCrash(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e);
				}
			}, null);
			Device.Pump();
			return true;
		}

		private static IEnumerable<Type> ServiceTypes()
		{
			// The running app's own service first; another app's, loaded but not running, last.
			var assemblies = AppDomain.CurrentDomain.GetAssemblies()
				.OrderBy(a => a == Device.AppAssembly ? 0 : Device.SafeTypes(a).Any(t => typeof(Android.App.Application).IsAssignableFrom(t) && t != typeof(Android.App.Application)) ? 2 : 1);
			return assemblies.SelectMany(Device.SafeTypes).Where(t =>
				!t.IsAbstract && typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(t) &&
				t.GetCustomAttribute<ServiceAttribute>() != null &&
				t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions != null && f.Actions.Contains(MessagingEvent)));
		}
	}
}
