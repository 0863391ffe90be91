using WelriVio.Framework;
using WelriVio.Framework.App;
using WelriVio.UI.Images;
using Weltador.Mobile.MWorkOrder.Core.Services;

namespace Weltador.Mobile.MWorkOrder
{
    /// <summary>
    /// The app as the framework's screens show it: its name and version on the login screen, and
    /// its OpenID client id (both apps register it). The login screen shows the app's own logo
    /// resource, so no logo image is given here.
    /// </summary>
    public sealed class MWOAppRegistration : AppRegistration
    {
        public override string Name => Localisation.Properties.Resources.mWorkOrder;

        public override string AppName => MWOApplicationBase.AppName;

        public override UmaImage AppLogo => null;

        public override string AuthenticationRedirectUri => Resolver.Resolve<ITouchApp>().RedirectUri;
    }
}
