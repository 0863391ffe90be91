namespace WelriVio.Framework.UI.Activities
{
    using Android.App;
    using Android.OS;
    using OpenId.AppAuth;
    using WelriVio.Framework.Services;
    using WelriVio.Utility;

    /// <summary>
    /// Where the identity provider's sign-in page returns to; hands its answer to the authenticator
    /// once it is gone, so that what the answer shows (an error alert) goes to the screen below.
    /// </summary>
    [Activity]
    public class OpenIdAuthCallbackActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Finish();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            (PlatformServices.OpenIdAuthenticator as OpenIdAuthenticator)?.HandlePostOpenIdAuth(AuthorizationResponse.FromIntent(Intent), AuthorizationException.FromIntent(Intent));
        }
    }
}
