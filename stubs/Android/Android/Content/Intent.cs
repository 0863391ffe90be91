// Stand-in for Android.Content.Intent: the target (activity type or action) and its extras.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags
	{
		NoHistory = 0x40000000,
		SingleTop = 0x20000000,
		NewTask = 0x10000000,
		ClearTop = 0x04000000,
		ClearTask = 0x00008000,
		GrantReadUriPermission = 0x00000001,
	}

	public class Intent : Java.Lang.Object, IParcelable
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionDial = "android.intent.action.DIAL";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string CategoryOpenable = "android.intent.category.OPENABLE";
		public const string ExtraStream = "android.intent.extra.STREAM";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		private readonly List<string> _categories = new List<string>();
		private Bundle _extras;

		public Intent() { }

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent(Context packageContext, Type type)
		{
			Component = new ComponentName(packageContext, type);
		}

		public string Action { get; set; }
		public Net.Uri Data { get; set; }
		public string Type { get; set; }
		public ComponentName Component { get; set; }
		public ActivityFlags Flags { get; set; }
		public Bundle Extras => _extras == null ? null : new Bundle(_extras);
		public string Package { get; set; }

		private Bundle Bag => _extras ?? (_extras = new Bundle());

		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetData(Net.Uri data) { Data = data; return this; }
		public Intent SetType(string type) { Type = type; return this; }
		public Intent SetDataAndType(Net.Uri data, string type) { Data = data; Type = type; return this; }
		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		public Intent AddCategory(string category) { _categories.Add(category); return this; }
		public Intent SetPackage(string package) { Package = package; return this; }
		public Intent SetComponent(ComponentName component) { Component = component; return this; }

		public Intent PutExtra(string name, string value) { Bag.PutString(name, value); return this; }
		public Intent PutExtra(string name, int value) { Bag.PutInt(name, value); return this; }
		public Intent PutExtra(string name, bool value) { Bag.PutBoolean(name, value); return this; }
		public Intent PutExtra(string name, byte[] value) { Bag.Put(name, value); return this; }
		public Intent PutExtra(string name, IParcelable value) { Bag.PutParcelable(name, value); return this; }
		public Intent PutExtras(Bundle extras) { Bag.PutAll(extras); return this; }
		public Intent PutStringArrayListExtra(string name, IList<string> value) { Bag.PutStringArrayList(name, value); return this; }

		public void RemoveExtra(string name) => _extras?.Remove(name);
		public bool HasExtra(string name) => _extras?.ContainsKey(name) ?? false;
		public string GetStringExtra(string name) => _extras?.GetString(name);
		public int GetIntExtra(string name, int defaultValue) => _extras == null ? defaultValue : _extras.GetInt(name, defaultValue);
		public IList<string> GetStringArrayListExtra(string name) => _extras?.GetStringArrayList(name);

		/// <summary>
		/// With no component set, this returns a ComponentName made from the action and an empty
		/// class, unlike Android, which returns the resolved activity's component.
		/// </summary>
		public ComponentName ResolveActivity(PackageManager pm) => Component ?? (StandIn.Device.CanHandle(this) ? new ComponentName(Action ?? "", "") : null);

		public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ExtraIntent = "android.intent.extra.INTENT";

		public override string ToString() => "Intent { " + (Action != null ? "act=" + Action + " " : "") + (Component != null ? "cmp=" + Component.ClassName + " " : "") + (Data != null ? "dat=" + Data + " " : "") + "}";

		/// <summary>
		/// Writes nothing, unlike Android, which writes the intent's fields into the parcel.
		/// </summary>
		public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) { }
		public int DescribeContents() => 0;
	}

	public class ComponentName : Java.Lang.Object
	{
		public ComponentName(Context context, Type type)
		{
			PackageName = context?.PackageName ?? StandIn.Device.PackageName;
			ManagedType = type;
			ClassName = type.FullName;
		}

		public ComponentName(string package, string className)
		{
			PackageName = package;
			ClassName = className;
		}

		public string PackageName { get; }
		public string ClassName { get; }
		internal Type ManagedType { get; }
		public string FlattenToString() => PackageName + "/" + ClassName;
	}
}
