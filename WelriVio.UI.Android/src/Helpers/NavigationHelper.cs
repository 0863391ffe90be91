/*
 * Starts activities and moves navigation parameters in and out of intents and bundles as strings
 * under the NAV_PARAM key. Activities are launched from the last activity stored in
 * CurrentActivity, held weakly, and otherwise from the application context. Parameters serialize
 * themselves through ToNavigationParameter and are read back by reflection, using either a generic
 * static method on NavigationParameter or a static FromNavigationParameter on the target type.
 */
using System;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Navigation;
using Java.IO;

namespace WelriVio.UI.Helpers
{
	public class NavigationHelper
	{
		public const string ExtraNavigationMode = "NAV_MODE";
		public const string ExtraNavigationParameter = "NAV_PARAM";

		/// <summary>
		/// Held weakly so an activity stored here can still be collected; the getter then returns
		/// null.
		/// </summary>
		private static WeakReference<Activity> _currentActivity;
		public static Activity CurrentActivity
		{
			get
			{
				Activity current;
				if (_currentActivity != null && _currentActivity.TryGetTarget(out current))
					return current;
				return null;
			}
			set
			{
				// Assigning null stores a weak reference to null, which the getter reports as
				// null.
				_currentActivity = new WeakReference<Activity>(value);
			}
		}


		/// <summary>
		/// Clears focus only when the activity resolved from the context is an UmaActivity with a
		/// focused view; otherwise nothing happens.
		/// </summary>
		public static void ClearFocusOnCurrentActivity(Context context)
		{
			var baseActivity = context.GetCurrentActivity() as UmaActivity;
			if (baseActivity != null)
			{
				var focusView = baseActivity.CurrentFocus;
				if (focusView != null)
					focusView.ClearFocus();
			}
		}

		/// <summary>
		/// Starting from the application context, which is not an activity, needs the NewTask flag
		/// on Android, so the flags passed matter when CurrentActivity is null.
		/// </summary>
		private static void NavigateTo<T>(ActivityFlags flags)
		{
			var intent = new Intent(Application.Context, typeof(T));
			intent.AddFlags(flags);
			if (CurrentActivity != null)
				CurrentActivity.StartActivity(intent);
			else
				Application.Context.StartActivity(intent);
		}
		
		private static void NavigateTo<T>(NavigationParameter navParam, NavigationMode navigationMode, ActivityFlags flags)
		{
			var intent = new Intent(Application.Context, typeof(T));
			intent.AddFlags(flags);
			// The navigation mode extra is written only together with a parameter; without one the
			// target gets no mode.
			if (navParam != null)
			{
				var navStr = navParam.ToNavigationParameter();
				intent.PutExtra(ExtraNavigationParameter, navStr);
				intent.PutExtra(ExtraNavigationMode, (int)navigationMode);
			}
			if (CurrentActivity != null)
				CurrentActivity.StartActivity(intent);
			else
				Application.Context.StartActivity(intent);
		}

		/// <summary>
		/// Passing null removes any earlier parameter so a reused intent carries no stale value.
		/// </summary>
		public static void SetNavigationParameter(Intent intent, NavigationParameter navParam)
		{
			if (intent == null)
				throw new ArgumentNullException("intent");

			if (navParam != null)
			{
				var navStr = navParam.ToNavigationParameter();
				intent.PutExtra(ExtraNavigationParameter, navStr);
			}
			else
			{
				intent.RemoveExtra(ExtraNavigationParameter);
			}
		}

		public static void SetNavigationParameter(Bundle bundle, NavigationParameter navParam)
		{
			if (bundle == null)
				throw new ArgumentNullException("bundle");

			if (navParam != null)
			{
				var navStr = navParam.ToNavigationParameter();
				bundle.PutString(ExtraNavigationParameter, navStr);
			}
			else
			{
				bundle.Remove(ExtraNavigationParameter);
			}
		}

		/// <summary>
		/// Returns null when the extra is absent; otherwise deserializes it into T.
		/// </summary>
		public static T GetNavigationParameter<T>(Intent intent) where T : class
		{
			if (intent == null)
				throw new ArgumentNullException("intent");
			var navParam = intent.GetStringExtra(ExtraNavigationParameter);
			if (navParam != null)
				return FromNavigationParameter<T>(navParam);
			return null;
		}

		public static T GetNavigationParameter<T>(Bundle bundle) where T : class
		{
			if (bundle == null)
				throw new ArgumentNullException("bundle");
			var navParam = bundle.GetString(ExtraNavigationParameter);
			if (navParam != null)
				return FromNavigationParameter<T>(navParam);
			return null;
		}

		/// <summary>
		/// Overload for self-typed parameters; the serialized value is cast to string, and null
		/// removes the extra as in the plain form.
		/// </summary>
		public static void SetNavigationParameter<T>(Intent intent, UI.NavigationParameter<T> navParam) where T : UI.NavigationParameter<T>
		{
			if (intent == null)
				throw new ArgumentNullException("intent");
			if (navParam != null)
				intent.PutExtra(ExtraNavigationParameter, (string)navParam.ToNavigationParameter());
			else
				intent.RemoveExtra(ExtraNavigationParameter);
		}

		public static void SetNavigationParameter<T>(Bundle bundle, UI.NavigationParameter<T> navParam) where T : UI.NavigationParameter<T>
		{
			if (bundle == null)
				throw new ArgumentNullException("bundle");
			if (navParam != null)
				bundle.PutString(ExtraNavigationParameter, (string)navParam.ToNavigationParameter());
			else
				bundle.Remove(ExtraNavigationParameter);
		}

		/// <summary>
		/// Parameters are of either kind: NavigationParameter or NavigationParameter&lt;T&gt;; each
		/// deserializes itself.
		/// </summary>
		private static T FromNavigationParameter<T>(string navParam) where T : class
		{
			// If T derives from NavigationParameter, the base class's generic static method is
			// closed over T; otherwise T must declare or inherit a public static
			// FromNavigationParameter taking object. If neither exists, method is null and the
			// Invoke call throws.
			var method = typeof(NavigationParameter).IsAssignableFrom(typeof(T))
				? typeof(NavigationParameter).GetMethod(nameof(NavigationParameter.FromNavigationParameter)).MakeGenericMethod(typeof(T))
				: typeof(T).GetMethod("FromNavigationParameter", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy, null, new[] { typeof(object) }, null);
			return (T)method.Invoke(null, new object[] { navParam });
		}
	}
}
