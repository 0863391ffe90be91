/*
 * Extension methods that store an identifier in the accessibility content description of a view,
 * or of a toolbar's navigation button.
 */
using View = Android.Views.View;
using AndroidX.AppCompat.Widget;

namespace WelriVio.UI.Helpers
{
	public static class Extensions
	{
		public static void SetAutomationIdentifier(this View view, string identifier)
		{
			view.ContentDescription = identifier;
		}

		public static void SetAutomationIdentifier(this Toolbar toolbar, string identifier)
		{
			toolbar.NavigationContentDescription = identifier;
		}
	}
}
