// Stand-in for Android.OS: Build values, the main looper/handler on the stand-in UI thread, folders and clocks.
using System;
using System.IO;
using Android.Runtime;
using Android.StandIn;

namespace Android.OS
{
	public enum BuildVersionCodes
	{
		Base = 1,
		Kitkat = 19,
		Lollipop = 21,
		LollipopMr1 = 22,
		M = 23,
		N = 24,
		NMr1 = 25,
		O = 26,
		OMr1 = 27,
		P = 28,
		Q = 29,
		R = 30,
		S = 31,
		Tiramisu = 33,
	}

	public static class Build
	{
		public const string Manufacturer = "StandIn";
		public const string Model = "StandIn Phone";
		public const string Device = "standin";
		public const string Id = "STANDIN";

		public static class VERSION
		{
			public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
			public const string Release = "10";
			public const int Sdk = 29;
		}
	}

	public sealed class Looper : Java.Lang.Object
	{
		public static Looper MainLooper { get; } = new Looper();

		public static Looper MyLooper() => StandIn.Device.Loop.IsUiThread ? MainLooper : null;

		public static void Prepare() { }

		public Java.Lang.Thread Thread => null;
	}

	public class Handler : Java.Lang.Object
	{
		private readonly Action<Message> _callback;

		public Handler() { }

		public Handler(Looper looper) { }

		public Handler(Action<Message> handler)
		{
			_callback = handler;
		}

		public Handler(Looper looper, Action<Message> handler) : this(handler) { }

		protected Handler(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Looper Looper => Looper.MainLooper;

		public bool Post(Action action)
		{
			StandIn.Device.Loop.Post(action, TimeSpan.Zero, this);
			return true;
		}

		public bool Post(Java.Lang.IRunnable r) => Post(r.Run);

		public bool PostDelayed(Action action, long delayMillis)
		{
			StandIn.Device.Loop.Post(action, TimeSpan.FromMilliseconds(delayMillis), this);
			return true;
		}

		public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) => PostDelayed(r.Run, delayMillis);

		public void RemoveCallbacks(Action action) => StandIn.Device.Loop.RemoveCallbacks(this);

		public void RemoveCallbacks(Java.Lang.IRunnable r) => StandIn.Device.Loop.RemoveCallbacks(this);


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
		public static Message Obtain() => new Message();
		public static Message Obtain(Message orig) => new Message { What = orig.What, Arg1 = orig.Arg1, Arg2 = orig.Arg2, Obj = orig.Obj, Target = orig.Target, Data = orig.Data };
		public void SendToTarget() => Target?.SendMessage(this);
	}

	public interface IBinder : IJavaObject { }

	public class Binder : Java.Lang.Object, IBinder { }

	public static class SystemClock
	{
		private static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();
		public static long UptimeMillis() => Clock.ElapsedMilliseconds;
		public static long ElapsedRealtime() => Clock.ElapsedMilliseconds;
	}

	public static class Environment
	{
		public const string DirectoryPictures = "Pictures";
		public const string DirectoryDocuments = "Documents";
		public const string DirectoryDownloads = "Download";
		public const string MediaMounted = "mounted";


		public static Java.IO.File ExternalStorageDirectory => Content.Context.Folder("sdcard");


		public static Java.IO.File GetExternalStoragePublicDirectory(string type) => Content.Context.Folder("sdcard/" + type);
	}
}

namespace Android.OS
{
	public sealed class ParcelFileDescriptor : Java.Lang.Object, IDisposable
	{
		internal ParcelFileDescriptor(string path) { FileDescriptor = new Java.IO.FileDescriptor(path); }
		public Java.IO.FileDescriptor FileDescriptor { get; }
		public void Close() { }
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
		public long TotalBytes => _drive.TotalSize;
	}
}
