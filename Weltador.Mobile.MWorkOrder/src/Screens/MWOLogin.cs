namespace Weltador.Mobile.MWorkOrder.Screens
{
    using System;
    using WelriVio.Framework;
    using WelriVio.UI.Services;
    using Android.App;
    using Android.OS;
    using WelriVio.Framework.UI.Activities;
    using Resource = Weltador.Mobile.MWorkOrder.Resource;

	[Activity(Label = "Login")]
	public class MWOLogin : Login
	{
		/// <summary>
		/// Points the About link on the sign-in screen to this app's About screen rather than the
		/// base one.
		/// </summary>
		protected override NavigationLocation AboutNavigationLocation
		{
			get { return NavigationLocation.FromActivity<MWOAbout>(); }
		}

		protected override Int32? AppIcon
		{
			get { return Resource.Drawable.Logo; }
		}

		protected override String AppName
		{
			get { return Localisation.Properties.Resources.mWorkOrder; }
		}

		/// <summary>Indicate whether or not developer sessions are allowed.</summary>
		protected override Boolean AllowDevScaffold
		{
			get { return false; }
		}

		/// <summary>
		/// You can use this property to control TryMe mode availability
		/// by overriding the base implementation in derived class. Returning false to 
		/// make TryMe mode unavailable and true to show it if appliable. 
		/// </summary>
		protected override Boolean TryMeModeAvailable
		{
			get { return false; }
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
		}
	}
}
