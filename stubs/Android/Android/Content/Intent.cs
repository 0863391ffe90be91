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
		MultipleTask = 0x08000000,
		ClearTop = 0x04000000,
		ForwardResult = 0x02000000,
		ExcludeFromRecents = 0x00800000,
		BroughtToFront = 0x00400000,
		ClearWhenTaskReset = 0x00080000,
		NewDocument = 0x00080000,
		NoUserAction = 0x00040000,
		ReorderToFront = 0x00020000,
		NoAnimation = 0x00010000,
		ClearTask = 0x00008000,
		TaskOnHome = 0x00004000,
		GrantReadUriPermission = 0x00000001,
		GrantWriteUriPermission = 0x00000002,
	}

	public class Intent : Java.Lang.Object, IParcelable
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionDial = "android.intent.action.DIAL";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionPick = "android.intent.action.PICK";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string CategoryOpenable = "android.intent.category.OPENABLE";
		public const string ExtraStream = "android.intent.extra.STREAM";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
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

		public Intent(Context packageContext, Java.Lang.Class type) : this(packageContext, type.ManagedType) { }

		public Intent(Intent o)
		{
			Action = o.Action;
			Data = o.Data;
			Type = o.Type;
			Component = o.Component;
			Flags = o.Flags;
			_categories.AddRange(o._categories);
			if (o._extras != null)
				_extras = new Bundle(o._extras);
		}

		protected Intent(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public string Action { get; set; }
		public Net.Uri Data { get; set; }
		public string Type { get; set; }
		public ComponentName Component { get; set; }
		public ActivityFlags Flags { get; set; }
		public ICollection<string> Categories => _categories;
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
		public Intent SetClass(Context packageContext, Type type) { Component = new ComponentName(packageContext, type); return this; }
		public Intent SetComponent(ComponentName component) { Component = component; return this; }

		public Intent PutExtra(string name, string value) { Bag.PutString(name, value); return this; }
		public Intent PutExtra(string name, int value) { Bag.PutInt(name, value); return this; }
		public Intent PutExtra(string name, long value) { Bag.PutLong(name, value); return this; }
		public Intent PutExtra(string name, bool value) { Bag.PutBoolean(name, value); return this; }
		public Intent PutExtra(string name, double value) { Bag.PutDouble(name, value); return this; }
		public Intent PutExtra(string name, float value) { Bag.PutFloat(name, value); return this; }
		public Intent PutExtra(string name, string[] value) { Bag.PutStringArray(name, value); return this; }
		public Intent PutExtra(string name, int[] value) { Bag.Put(name, value); return this; }
		public Intent PutExtra(string name, byte[] value) { Bag.Put(name, value); return this; }
		public Intent PutExtra(string name, Bundle value) { Bag.PutBundle(name, value); return this; }
		public Intent PutExtra(string name, IParcelable value) { Bag.PutParcelable(name, value); return this; }
		public Intent PutExtra(string name, Java.IO.ISerializable value) { Bag.PutSerializable(name, value); return this; }
		public Intent PutExtras(Bundle extras) { Bag.PutAll(extras); return this; }
		public Intent PutStringArrayListExtra(string name, IList<string> value) { Bag.PutStringArrayList(name, value); return this; }

		public void RemoveExtra(string name) => _extras?.Remove(name);
		public bool HasExtra(string name) => _extras?.ContainsKey(name) ?? false;
		public string GetStringExtra(string name) => _extras?.GetString(name);
		public int GetIntExtra(string name, int defaultValue) => _extras == null ? defaultValue : _extras.GetInt(name, defaultValue);
		public long GetLongExtra(string name, long defaultValue) => _extras == null ? defaultValue : _extras.GetLong(name, defaultValue);
		public bool GetBooleanExtra(string name, bool defaultValue) => _extras == null ? defaultValue : _extras.GetBoolean(name, defaultValue);
		public string[] GetStringArrayExtra(string name) => _extras?.GetStringArray(name);
		public IList<string> GetStringArrayListExtra(string name) => _extras?.GetStringArrayList(name);
		public Bundle GetBundleExtra(string name) => _extras?.GetBundle(name);
		public Java.Lang.Object GetParcelableExtra(string name) => _extras?.GetParcelable(name) as Java.Lang.Object;

		public ComponentName ResolveActivity(PackageManager pm) => Component ?? (StandIn.Device.CanHandle(this) ? new ComponentName(Action ?? "", "") : null);

		public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

		public static Intent CreateChooser(Intent target, Java.Lang.ICharSequence title) => CreateChooser(target, title?.ToString());

		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ExtraIntent = "android.intent.extra.INTENT";

		public override string ToString() => "Intent { " + (Action != null ? "act=" + Action + " " : "") + (Component != null ? "cmp=" + Component.ClassName + " " : "") + (Data != null ? "dat=" + Data + " " : "") + "}";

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

		public ComponentName(Context context, Java.Lang.Class cls) : this(context, cls.ManagedType) { }

		public string PackageName { get; }
		public string ClassName { get; }
		internal Type ManagedType { get; }
		public string FlattenToString() => PackageName + "/" + ClassName;
	}
}
