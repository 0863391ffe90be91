// Stand-in for Android.Content.Context/ContextWrapper: folders, preferences, services and resources of the stand-in device.
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Util;
using Android.Views;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string WindowService = "window";
		public const string InputMethodService = "input_method";
		public const string LayoutInflaterService = "layout_inflater";
		public const string NotificationService = "notification";
		public const string TelecomService = "telecom";
		public const string ConnectivityService = "connectivity";
		public const string LocationService = "location";
		public const string AudioService = "audio";

		protected Context() { }
		protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public virtual Resources Resources => Resources.System;
		/// <summary>
		/// A fresh theme each call, unlike Android, which returns the context's own theme.
		/// </summary>
		public virtual Resources.Theme Theme => Resources.NewTheme();
		public virtual Context ApplicationContext => Application.Context;
		public virtual string PackageName => Device.PackageName;
		public virtual PackageManager PackageManager => PackageManager.Instance;
		public virtual ContentResolver ContentResolver => ContentResolver.Instance;
		public virtual ApplicationInfo ApplicationInfo => ApplicationInfo.Instance;
		public virtual Java.IO.File FilesDir => Folder("files");
		public virtual Java.IO.File CacheDir => Folder("cache");

		public virtual Java.IO.File GetExternalFilesDir(string type) => Folder(type == null ? "external/files" : "external/files/" + type);

		internal static Java.IO.File Folder(string relative)
		{
			var path = Path.Combine(Device.DataDir, relative);
			Directory.CreateDirectory(path);
			return new Java.IO.File(path);
		}


		public virtual Java.Lang.Object GetSystemService(string name) => Device.SystemService(name, this);

		public virtual void StartActivity(Intent intent) => Device.StartActivity(null, intent, -1);

		public Drawable GetDrawable(int id) => Resources.GetDrawable(id);

		public Graphics.Color GetColor(int id) => Resources.GetColor(id);

		public ColorStateList GetColorStateList(int id) => Resources.GetColorStateList(id);

		public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(null, attrs);

		/// <summary>
		/// The style resource is ignored here, unlike Android, which applies it. The same holds for
		/// defStyleAttr and defStyleRes below, so values come only from the attribute set.
		/// </summary>
		public TypedArray ObtainStyledAttributes(int resid, int[] attrs) => new TypedArray(null, attrs);

		public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => new TypedArray(set, attrs);

		public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(set, attrs);

		/// <summary>
		/// Every permission is granted, unlike Android, which checks what the app holds.
		/// </summary>
		public virtual Permission CheckSelfPermission(string permission) => Permission.Granted;

		internal Activity FindActivity()
		{
			for (Context c = this; c != null; c = (c as ContextWrapper)?.BaseContext)
				if (c is Activity a)
					return a;
			return null;
		}

	}

	public class ContextWrapper : Context
	{
		private Context _base;

		public ContextWrapper(Context @base)
		{
			_base = @base;
		}

		protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Context BaseContext => _base;

		protected virtual void AttachBaseContext(Context @base) => _base = @base;

		internal void Attach(Context @base) => AttachBaseContext(@base);
	}
}
