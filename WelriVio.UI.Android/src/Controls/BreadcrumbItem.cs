/*
 * A MenuItem that holds its Activity through a weak reference, so the item does not keep the
 * Activity alive. It also keeps the Activity's Java class, which remains after the Activity is
 * collected.
 */
using System;
using Android.Util;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;

namespace WelriVio.UI.Controls
{
	public class BreadcrumbItem : MenuItem
	{
		System.WeakReference<Android.App.Activity> _activityReference;

		internal Android.App.Activity Activity
		{
			get
			{
				if (_activityReference != null && _activityReference.TryGetTarget(out var a))
				{
					return a;
				}
				return null;
			}
			set
			{
				// Null is ignored, keeping the earlier reference and class.
				if (value != null)
				{
					_activityReference = new System.WeakReference<Android.App.Activity>(value);
					ActivityClass = value.Class;
				}
			}
		}

		internal Java.Lang.Class ActivityClass { get; private set; }

		public Func<int, bool> NavigationBackToFunc { get; set; }

		public BreadcrumbItem(string text, int? id = null) : base(text, id)
		{
		}
	}
}
