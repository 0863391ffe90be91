// Stand-in for Android.OS: Build values, the main looper/handler on the stand-in UI thread, folders and clocks.
using System;
using System.IO;
using Android.Runtime;
using Android.StandIn;

namespace Android.OS
{
	public enum BuildVersionCodes
	{
		Kitkat = 19,
		Lollipop = 21,
		LollipopMr1 = 22,
		M = 23,
		N = 24,
		O = 26,
		Q = 29,
	}

	public static class Build
	{
		public const string Manufacturer = "StandIn";
		public const string Model = "StandIn Phone";

		public static class VERSION
		{
			public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
			public const string Release = "10";
		}
	}

	public sealed class Looper : Java.Lang.Object
	{
		public static Looper MainLooper { get; } = new Looper();
	}

	public class Handler : Java.Lang.Object
	{
		private readonly Action<Message> _callback;

		/// <summary>
		/// The looper argument is ignored, and every post and message goes to StandIn.Device.Loop.
		/// </summary>
		public Handler(Looper looper) { }

		public bool Post(Action action)
		{
			StandIn.Device.Loop.Post(action, TimeSpan.Zero, this);
			return true;
		}


		public bool SendMessage(Message msg) => SendMessageDelayed(msg, 0);


		public bool SendMessageDelayed(Message msg, long delayMillis)
		{
			msg.Target = this;
			StandIn.Device.Loop.Post(() => DispatchMessage(msg), TimeSpan.FromMilliseconds(delayMillis), this);
			return true;
		}


		public void DispatchMessage(Message msg)
		{
			if (_callback != null)
				_callback(msg);
			else
				HandleMessage(msg);
		}

		public virtual void HandleMessage(Message msg) { }
	}

	public sealed class Message : Java.Lang.Object
	{
		public int What { get; set; }
		public int Arg1 { get; set; }
		public int Arg2 { get; set; }
		public Java.Lang.Object Obj { get; set; }
		public Handler Target { get; set; }
		public Bundle Data { get; set; }
		/// <summary>
		/// The copy shares the original's Data bundle, whereas Android copies it into a new Bundle.
		/// Android also reuses pooled messages.
		/// </summary>
		public static Message Obtain(Message orig) => new Message { What = orig.What, Arg1 = orig.Arg1, Arg2 = orig.Arg2, Obj = orig.Obj, Target = orig.Target, Data = orig.Data };
		public void SendToTarget() => Target?.SendMessage(this);
	}

	public interface IBinder : IJavaObject { }

	public class Binder : Java.Lang.Object, IBinder { }

	public static class SystemClock
	{
		private static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();
		public static long UptimeMillis() => Clock.ElapsedMilliseconds;
	}

	public static class Environment
	{
		public const string DirectoryPictures = "Pictures";
	}
}

namespace Android.OS
{
	public sealed class ParcelFileDescriptor : Java.Lang.Object, IDisposable
	{
		internal ParcelFileDescriptor(string path) { FileDescriptor = new Java.IO.FileDescriptor(path); }
		public Java.IO.FileDescriptor FileDescriptor { get; }
	}
}

namespace Android.OS
{
	/// <summary>Space on the storage holding a path.</summary>
	public class StatFs : Java.Lang.Object
	{
		private readonly System.IO.DriveInfo _drive;

		public StatFs(string path)
		{
			_drive = new System.IO.DriveInfo(System.IO.Path.GetPathRoot(System.IO.Path.GetFullPath(path)));
		}

		public long AvailableBytes => _drive.AvailableFreeSpace;
	}
}
