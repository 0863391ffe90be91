// Stand-in for Android.Content.PM: the app's package info and permissions (all granted on the stand-in device).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Android.Content.PM
{
	public enum Permission
	{
		Granted = 0,
	}

	public enum ScreenOrientation
	{
		Portrait = 1,
	}

	[Flags]
	public enum ConfigChanges
	{
		Orientation = 128,
		ScreenLayout = 256,
		ScreenSize = 1024,
	}

	[Flags]
	public enum PackageInfoFlags
	{
		MatchDefaultOnly = 65536,
	}

	public class PackageManager : Java.Lang.Object
	{
		internal static readonly PackageManager Instance = new PackageManager();

		public const string FeatureCamera = "android.hardware.camera";

		/// <summary>The version the app's manifest gives (android:versionName, android:versionCode), as a phone reads it.</summary>
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			// The package name and flags are not checked, unlike Android, which throws
			// NameNotFoundException for an unknown package.
			int.TryParse(StandIn.ResourceTable.ManifestAttribute("versionCode"), out var code);
			return new PackageInfo { PackageName = packageName, VersionName = StandIn.ResourceTable.ManifestAttribute("versionName"), VersionCode = code, LongVersionCode = code };
		}

		public PackageInfo GetPackageInfo(string packageName, int flags) => GetPackageInfo(packageName, (PackageInfoFlags)flags);

		/// <summary>
		/// Always false, unlike Android, which reports the device's features.
		/// </summary>
		public bool HasSystemFeature(string name) => false;

		/// <summary>
		/// Always empty, unlike Android, which lists the matching activities.
		/// </summary>
		public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => new List<ResolveInfo>();

		/// <summary>The app's MainLauncher activity (the app assembly's first, as the merged manifest has it) as the launcher starts it.</summary>
		public Intent GetLaunchIntentForPackage(string packageName)
		{
			if (packageName != StandIn.Device.PackageName)
				return null;
			var main = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == StandIn.Device.AppAssembly ? 0 : 1).SelectMany(StandIn.Device.SafeTypes)
				.FirstOrDefault(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
			return main == null ? null : new Intent(Android.App.Application.Context, main).SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
		}

	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public string VersionName { get; set; }
		public int VersionCode { get; set; }
		public long LongVersionCode { get; set; }
	}

	public class ApplicationInfo : Java.Lang.Object
	{
		internal static readonly ApplicationInfo Instance = new ApplicationInfo();
		public string Name => StandIn.Device.App?.GetType().FullName;
		public string LoadLabel(PackageManager pm) => StandIn.ResourceTable.ApplicationLabel;
	}

	public class ResolveInfo : Java.Lang.Object
	{
		public ActivityInfo ActivityInfo { get; set; }
		public Graphics.Drawables.Drawable LoadIcon(PackageManager pm) => new StandIn.BlankDrawable(ActivityInfo?.Name);
	}

	public class ActivityInfo : Java.Lang.Object
	{
		public string Name { get; set; }
	}
}
