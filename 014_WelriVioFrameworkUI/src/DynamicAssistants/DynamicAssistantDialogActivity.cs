using Android.App;
using Android.Content;
using Android.OS;
using WelriVio.Framework.UI.Pages;
using WelriVio.UI.Dialogs;

namespace WelriVio.Framework.UI.DynamicAssistants
{
	/// <summary>
	/// Android base activity for dynamic assistant dialog.
	/// </summary>
	[Activity(Label = "Dynamic Assistant Dialog")]
	public class DynamicAssistantDialogActivity : SessionActivity, IDialogActivity
	{
		/// <inheritdoc />
		public bool NavigationBackHandled => true;

		/// <inheritdoc />
		protected override void OnCreateWithSession(Bundle savedInstanceState)
		{
			// Layout setup happens in OnCreateWithSession, so it runs only once a session is
			// available.
			SetContentView(Resource.Layout.DynamicAssistantDialogActivity);
		}
	}
}
