// Stand-in for the phone itself: the activity stack, open dialogs/toasts/menus, system services and the UI thread the host drives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
	public static class Device
	{
		private static readonly List<Activity> Stack = new List<Activity>();
		private static readonly List<Dialog> OpenDialogs = new List<Dialog>();
		private static string _dataDir;
		private static bool _layoutRequested;

		public static UiLoop Loop { get; } = new UiLoop();

		/// <summary>Folder under which files, caches, preferences and databases live (the host's --data).</summary>
		public static string DataDir
		{
			get => _dataDir ?? (_dataDir = Path.Combine(Path.GetTempPath(), "android-standin"));
			set => _dataDir = value;
		}

		/// <summary>The app's output folder: its assemblies and Resources/&lt;assembly&gt;/ folders.</summary>
		public static string AppDirectory { get; set; } = AppContext.BaseDirectory;

		public static Assembly AppAssembly { get; private set; }

		public static string PackageName { get; set; } = "com.standin.app";

		public static Application App { get; internal set; }

		public static IReadOnlyList<Activity> Activities => Stack;

		public static Activity CurrentActivity => Stack.LastOrDefault(a => !a.IsFinishing) ?? Stack.LastOrDefault();

		public static IReadOnlyList<Dialog> Dialogs => OpenDialogs;

		public static List<Toast> Toasts { get; } = new List<Toast>();

		public static List<Google.Android.Material.Snackbar.Snackbar> Snackbars { get; } = new List<Google.Android.Material.Snackbar.Snackbar>();

		/// <summary>A popup or context menu waiting for a pick.</summary>
		public static PopupMenuState OpenMenu { get; internal set; }

		/// <summary>The contextual action bar, when an action mode is on.</summary>
		internal static ActionModeState ActionMode { get; set; }

		/// <summary>Intents for activities outside the app (camera, browser, share...): recorded, answered with Canceled (or a picked file).</summary>
		public static List<Intent> ExternalIntents { get; } = new List<Intent>();

		/// <summary>Files the user picks in the next outside pickers (documents, gallery): each answers Ok with the next file's uri.</summary>
		public static Queue<string> PickedFiles { get; } = new Queue<string>();

		public static List<Notification> Notifications { get; } = new List<Notification>();

		public static List<Exception> Crashes { get; } = new List<Exception>();

		public static event Action<Exception> Crashed;

		public static View FocusedView { get; private set; }

		public static bool KeyboardShown { get; internal set; }

		/// <summary>
		/// Every layout pass measures against these fixed values (1080 pixels wide, at most 1920
		/// high, density 2.625), whereas a real phone reports the size and density of its own
		/// display.
		/// </summary>
		public static DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 2.625f, DensityDpi = Util.DisplayMetricsDensity.Xxhigh, ScaledDensity = 2.625f, Xdpi = 420, Ydpi = 420 };

		internal static WindowManagerImpl WindowManager { get; } = new WindowManagerImpl();

		/// <summary>Creates the app's [Application] class and calls OnCreate, then starts its MainLauncher activity (run on the UI thread).</summary>
		public static void Start(Assembly app)
		{
			AppAssembly = app;
			if (string.IsNullOrEmpty(AppDirectory) || AppDirectory == AppContext.BaseDirectory)
				AppDirectory = Path.GetDirectoryName(app.Location);
			ResourceTable.Reset();
			var types = SafeTypes(app);
			var appType = types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null)
				?? types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract);
			var application = appType == null ? new Application() : (Application)Activator.CreateInstance(appType, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { IntPtr.Zero, Runtime.JniHandleOwnership.DoNotTransfer }, null);
			App = application;
			application.OnCreate();
			var main = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			if (main == null)
				throw new InvalidOperationException("The app has no [Activity(MainLauncher = true)].");
			var intent = new Intent(application, main);
			intent.SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
			StartActivity(null, intent, -1);
		}

		/// <summary>Closes every activity and dialog and forgets the app (tests start each case from here).</summary>
		public static void Reset()
		{
			foreach (var a in Stack.AsEnumerable().Reverse().ToArray())
				Destroy(a);
			foreach (var d in OpenDialogs.ToArray())
				d.DismissQuietly();
			Toasts.Clear();
			Snackbars.Clear();
			ExternalIntents.Clear();
			PickedFiles.Clear();
			Notifications.Clear();
			Crashes.Clear();
			OpenMenu = null;
			ActionMode = null;
			KeyboardShown = false;
			FocusedView = null;
			App = null;
			AppAssembly = null;
			ResourceTable.Reset();
		}

		internal static Type[] SafeTypes(Assembly a)
		{
			try
			{
				return a.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null).ToArray();
			}
		}

		internal static Application EnsureApplication() => App ?? (App = new Application());

		/// <summary>Pumps the UI thread until it has been idle for <paramref name="quietMillis"/> (at most <paramref name="maxMillis"/>).</summary>
		public static void Pump(int quietMillis = 150, int maxMillis = 10000)
		{
			Loop.RunUntilIdle(TimeSpan.FromMilliseconds(quietMillis), TimeSpan.FromMilliseconds(maxMillis));
			AfterWork();
		}

		public static void ReportCrash(Exception e)
		{
			if (e is TargetInvocationException t && t.InnerException != null)
				e = t.InnerException;
			if (Runtime.AndroidEnvironment.Raise(e))
				return;
			Crashes.Add(e);
			Crashed?.Invoke(e);
		}

		internal static void RequestLayout() => _layoutRequested = true;

		/// <summary>The stand-in's frame: adapter views build their rows, spinners report selections, menus are (re)built, views get a size.</summary>
		internal static void AfterWork()
		{
			for (var pass = 0; pass < 3; pass++)
			{
				var any = false;
				foreach (var root in Windows())
					if (Populate(root))
					{
						any = true;
						root.ForceLayout();
					}
				var activity = CurrentActivity;
				if (activity != null && !activity.IsFinishing && activity.Resumed && activity.EnsureOptionsMenu())
				{
					any = true;
					activity.Window.DecorView.ForceLayout();
				}
				if (any || _layoutRequested)
				{
					_layoutRequested = false;
					// Only the windows with a request are measured again (a popup opening leaves the activity's window as it is).
					foreach (var root in Windows())
						if (root.IsLayoutRequested)
							LayoutRoot(root);
				}
				if (!any)
					break;
				Loop.RunPending();
			}
		}

		private static bool Populate(View view)
		{
			var any = false;
			if (view is ViewGroup g)
			{
				any |= g.RunLayoutPass();
				foreach (var c in g.Children.ToArray())
					if (c.Visibility != ViewStates.Gone)
						any |= Populate(c);
			}
			return any;
		}

		private static void LayoutRoot(View root)
		{
			var m = DisplayMetrics;
			// The width is exact but the height is AtMost, and the root is then laid out at its
			// measured height (at least 1 pixel), so an activity's window here is only as tall as
			// its content, unlike on Android, where an activity's decor view fills the screen.
			root.Measure(View.MeasureSpec.MakeMeasureSpec(m.WidthPixels, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(m.HeightPixels, MeasureSpecMode.AtMost));
			Measured(root);
			root.Layout(0, 0, m.WidthPixels, Math.Max(root.MeasuredHeight, 1));
			root.ViewTreeObserver.DispatchGlobalLayout(root);
		}

		/// <summary>Requests made while measuring are met by this pass (as Android, whose requests then stop at a parent already asking).</summary>
		private static void Measured(View view)
		{
			view.IsLayoutRequested = false;
			if (view is ViewGroup g)
				foreach (var c in g.Children)
					Measured(c);
		}

		/// <summary>The windows on screen, bottom up: the current activity's, then open dialogs.</summary>
		public static IEnumerable<View> Windows()
		{
			var a = CurrentActivity;
			if (a != null && a.HasWindow)
				yield return a.Window.DecorView;
			foreach (var d in OpenDialogs.ToArray())
				yield return d.Window.DecorView;
		}

		/// <summary>Another activity comes to the front: the keyboard closes and focus leaves the old window.</summary>
		private static void WindowChanged()
		{
			KeyboardShown = false;
			SetFocus(null);
		}

		internal static void SetFocus(View view)
		{
			if (FocusedView == view)
				return;
			var old = FocusedView;
			FocusedView = view;
			old?.RaiseFocusChange(false);
			view?.RaiseFocusChange(true);
		}

		// ---- activities ----

		internal static void StartActivity(Activity caller, Intent intent, int requestCode, AndroidX.Fragment.App.Fragment fragment = null)
		{
			var type = intent.Component?.ManagedType;
			if (type == null && intent.Component != null)
				type = FindType(intent.Component.ClassName);
			if (type == null || !typeof(Activity).IsAssignableFrom(type))
			{
				ExternalIntents.Add(intent);
				if (caller != null && requestCode >= 0)
				{
					var picked = PickedFiles.Count > 0 ? new Intent().SetData(Net.Uri.FromFile(new Java.IO.File(PickedFiles.Dequeue()))) : null;
					Loop.Post(() => caller.DeliverResult(requestCode, picked == null ? Result.Canceled : Result.Ok, picked, fragment), TimeSpan.Zero);
				}
				return;
			}
			Loop.Post(() => Launch(type, caller, intent, requestCode, fragment), TimeSpan.Zero);
		}

		/// <summary>
		/// Only an intent naming a component counts as handled, so an implicit intent gives false
		/// here even where Android would resolve it to an installed app.
		/// </summary>
		internal static bool CanHandle(Intent intent) => intent.Component != null;

		internal static Type FindType(string fullName)
		{
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				var t = a.GetType(fullName, false);
				if (t != null)
					return t;
			}
			return null;
		}

		private static void Launch(Type type, Activity caller, Intent intent, int requestCode, AndroidX.Fragment.App.Fragment fragment)
		{
			var flags = intent.Flags;
			if ((flags & ActivityFlags.ClearTop) != 0 || (flags & ActivityFlags.SingleTop) != 0)
			{
				var existing = Stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
				if (existing != null && (existing == Stack.Last() || (flags & ActivityFlags.ClearTop) != 0))
				{
					foreach (var above in Stack.Skip(Stack.IndexOf(existing) + 1).Reverse().ToArray())
						Destroy(above);
					if ((flags & ActivityFlags.SingleTop) != 0 || existing == Stack.Last() && (flags & ActivityFlags.ClearTop) == 0)
					{
						existing.PerformPause();
						existing.PerformNewIntent(intent);
						existing.PerformResume();
						return;
					}
					Destroy(existing);
				}
			}
			var previous = Stack.LastOrDefault();
			previous?.PerformPause();
			WindowChanged();
			var activity = (Activity)Activator.CreateInstance(type, true);
			activity.Setup(EnsureApplication(), intent, requestCode >= 0 ? caller : null, requestCode, fragment);
			Stack.Add(activity);
			activity.PerformCreate(null);
			if (!activity.IsFinishing)
			{
				activity.PerformStart();
				activity.PerformPostCreate();
				activity.PerformResume();
			}
			if (previous != null)
			{
				previous.PerformStop();
				if ((flags & ActivityFlags.ClearTask) != 0)
				{
					foreach (var old in Stack.Where(a => a != activity).Reverse().ToArray())
						Destroy(old);
				}
				else if (previous.NoHistory && !previous.IsFinishing)
					Destroy(previous);
			}
			if (activity.IsFinishing)
				CompleteFinish(activity);
		}

		internal static void Finish(Activity activity)
		{
			Loop.Post(() => CompleteFinish(activity), TimeSpan.Zero);
		}

		private static void CompleteFinish(Activity activity)
		{
			if (!Stack.Contains(activity))
				return;
			var wasTop = Stack.Last() == activity;
			if (wasTop)
				activity.PerformPause();
			Stack.Remove(activity);
			if (activity.ResultTo != null && Stack.Contains(activity.ResultTo))
				activity.ResultTo.DeliverResult(activity.RequestCode, activity.ResultCode, activity.ResultData, activity.ResultToFragment);
			var top = Stack.LastOrDefault();
			if (wasTop)
				WindowChanged();
			if (wasTop && top != null && !top.Resumed)
			{
				top.PerformRestart();
				top.PerformResume();
			}
			activity.PerformStop();
			activity.PerformDestroy();
			foreach (var d in OpenDialogs.Where(d => d.OwnerActivity == activity).ToArray())
				d.DismissQuietly();
		}

		private static void Destroy(Activity activity)
		{
			Stack.Remove(activity);
			activity.MarkFinishing();
			activity.PerformPause();
			activity.PerformStop();
			activity.PerformDestroy();
			foreach (var d in OpenDialogs.Where(d => d.OwnerActivity == activity).ToArray())
				d.DismissQuietly();
		}

		/// <summary>True once the last activity has finished.</summary>
		public static bool AppClosed => Stack.Count == 0 && App != null;

		// ---- dialogs, toasts ----

		internal static void DialogShown(Dialog d)
		{
			if (!OpenDialogs.Contains(d))
				OpenDialogs.Add(d);
		}

		internal static void DialogDismissed(Dialog d) => OpenDialogs.Remove(d);

		internal static Java.Lang.Object SystemService(string name, Context context)
		{
			switch (name)
			{
				case Context.WindowService: return WindowManager;
				case Context.LayoutInflaterService: return LayoutInflater.From(context);
				case Context.InputMethodService: return Views.InputMethods.InputMethodManager.Instance;
				case Context.NotificationService: return NotificationManager.Instance;
				case Context.ConnectivityService: return Net.ConnectivityManager.Instance;
				case Context.LocationService: return Locations.LocationManager.Instance;
				case Context.TelecomService: return Telecom.TelecomManager.Instance;
				case Context.AudioService: return Media.AudioManager.Instance;
				// Any other service name, such as the clipboard or vibrator service, gives null
				// here, while Android returns a manager for each system service it defines.
				default: return null;
			}
		}
	}

	/// <summary>A popup or context menu on screen.</summary>
	public sealed class PopupMenuState
	{
		internal PopupMenuState(IMenu menu, Func<IMenuItem, bool> pick, Action dismissed)
		{
			Menu = menu;
			Pick = pick;
			Dismissed = dismissed;
		}

		public IMenu Menu { get; }
		internal Func<IMenuItem, bool> Pick { get; }
		internal Action Dismissed { get; }
	}
}
