// Stand-in for the smaller AndroidX libraries: CoordinatorLayout, CardView, Lifecycle view models, VectorDrawableCompat.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.StandIn;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.CoordinatorLayout.Widget
{
	public class CoordinatorLayout : ViewGroup
	{
		public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => LayoutBuilder.ReadLayoutParams(attrs, new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));

		public abstract class Behavior : Java.Lang.Object
		{
			protected Behavior() { }
		}

		public new class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public Behavior Behavior { get; set; }
		}
	}
}

namespace AndroidX.CardView.Widget
{
	public class CardView : FrameLayout
	{
		public CardView(Context context) : base(context) { }
		public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public float Radius { get; set; }
		public float CardElevation { get; set; }
		public float MaxCardElevation { get; set; }
		/// <summary>
		/// The colour is dropped here, and Radius and the elevations are only stored; CardView
		/// draws its background and shadow with them.
		/// </summary>
		public void SetCardBackgroundColor(int color) { }
	}
}

namespace AndroidX.Lifecycle
{
	public abstract class ViewModel : Java.Lang.Object
	{
		protected ViewModel() { }
		protected virtual void OnCleared() { }
		internal void Clear() => OnCleared();
	}

	/// <summary>One view model of each class per activity, kept until the activity is destroyed.</summary>
	public class ViewModelProvider : Java.Lang.Object
	{
		/// <summary>
		/// Models are keyed by activity instance and cleared when that instance is destroyed, so a
		/// recreated activity gets new ones, whereas AndroidX keeps them across a configuration
		/// change.
		/// </summary>
		private static readonly Dictionary<(Android.App.Activity, Type), ViewModel> Models = new Dictionary<(Android.App.Activity, Type), ViewModel>();
		private readonly Android.App.Activity _owner;

		internal ViewModelProvider(Android.App.Activity owner) { _owner = owner; }

		public ViewModel Get(Java.Lang.Class modelClass)
		{
			var key = (_owner, modelClass.ManagedType);
			if (!Models.TryGetValue(key, out var model))
			{
				Models[key] = model = (ViewModel)Activator.CreateInstance(modelClass.ManagedType, true);
				if (_owner != null)
					Device.EnsureApplication().RegisterActivityLifecycleCallbacks(new Cleaner(_owner, key));
			}
			return model;
		}

		private sealed class Cleaner : Java.Lang.Object, Android.App.Application.IActivityLifecycleCallbacks
		{
			private readonly Android.App.Activity _activity;
			private readonly (Android.App.Activity, Type) _key;
			public Cleaner(Android.App.Activity activity, (Android.App.Activity, Type) key) { _activity = activity; _key = key; }
			public void OnActivityDestroyed(Android.App.Activity activity)
			{
				if (activity != _activity || !Models.TryGetValue(_key, out var m))
					return;
				Models.Remove(_key);
				m.Clear();
				Device.EnsureApplication().UnregisterActivityLifecycleCallbacks(this);
			}
			public void OnActivityCreated(Android.App.Activity activity, Android.OS.Bundle savedInstanceState) { }
			public void OnActivityPaused(Android.App.Activity activity) { }
			public void OnActivityResumed(Android.App.Activity activity) { }
			public void OnActivitySaveInstanceState(Android.App.Activity activity, Android.OS.Bundle outState) { }
			public void OnActivityStarted(Android.App.Activity activity) { }
			public void OnActivityStopped(Android.App.Activity activity) { }
		}
	}

	public static class ViewModelProviders
	{
		public static ViewModelProvider Of(AndroidX.Fragment.App.FragmentActivity activity) => new ViewModelProvider(activity);
	}
}

namespace AndroidX.VectorDrawable.Graphics.Drawable
{
	public class VectorDrawableCompat : Android.Graphics.Drawables.Drawable
	{
		private VectorDrawableCompat(string name) { Name = name; }
		public string Name { get; }
		public static VectorDrawableCompat Create(Resources res, int resId, Resources.Theme theme) => new VectorDrawableCompat(ResourceTable.NameOf("drawable", resId));
	}
}
