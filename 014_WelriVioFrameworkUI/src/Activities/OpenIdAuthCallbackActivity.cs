namespace WelriVio.Framework.UI.Activities
{
    using Android.App;
    using Android.OS;
    using OpenId.AppAuth;
    using WelriVio.Framework.Services;
    using WelriVio.Utility;

    /// <summary>
    /// Where the identity provider's sign-in page returns to; hands its answer to the authenticator.
    /// </summary>
    [Activity]
    public class OpenIdAuthCallbackActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            (PlatformServices.OpenIdAuthenticator as OpenIdAuthenticator)?.HandlePostOpenIdAuth(AuthorizationResponse.FromIntent(Intent), AuthorizationException.FromIntent(Intent));
            Finish();
        }
    }
}
