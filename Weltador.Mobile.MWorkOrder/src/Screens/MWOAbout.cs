namespace Weltador.Mobile.MWorkOrder.Screens
{
    using System;
    using WelriVio.Framework.UI.Activities;

	/// Android AboutActivity that is derived from the AboutView base class.
	[global::Android.App.Activity]
	class MWOAbout : About
	{

		// Returns the Icon for this about activity
		protected override Int32? AppIcon { get { return Resource.Drawable.Logo; } }
		// Returns the App name for this about activity
		protected override String AppName { get { return Localisation.Properties.Resources.mWorkOrder; } }
		// Returns the protocol version
		protected override String ProtocolVersion { get { return "4.10"; } }
        
	}
}
