namespace Weltador.Mobile.MWorkOrder.Screens
{
	using Weltador.Mobile.MWorkOrder.Core.Interfaces;
	using WelriVio.Framework;
	using WelriVio.UI.Services;
	using Android.App;
	using Android.OS;
	using WelriVio.Framework.UI.Activities;

	[Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
	public class Splash : Activity
	{
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// Runs once at launch. With NoHistory set, this screen is not kept in the back stack
			// after it navigates away.
			var app = Resolver.Resolve<IMWOApplication>();
			var navService = Resolver.Resolve<INavigationService>();
			// No session yet, need to login
			if (app.CurrentSession == null)
				navService.NavigateToRoot<MWOLogin>();
			// Session found, if initialized then we go to the home menu screen
			else if (app.CurrentSession.IsInitialized)
				navService.NavigateToRoot<TabbedHomeScreen>();
			// Otherwise the user resumes initialisation from Sync monitor
			else
				navService.NavigateToRoot<SyncMonitor>();
		}	
	}
}
