using Weltador.Cloud.Client.Comm;

namespace Weltador.Cloud.Client.Internals
{
    /// <summary>
    /// The authenticator the TouchApps comms sign in with; a platform may set its own.
    /// </summary>
    public sealed class TouchAppsAuthenticator
    {
        public static TouchAppsAuthenticator Instance { get; } = new TouchAppsAuthenticator();

        private TouchAppsAuthenticator()
        {
        }

        public ICloudAuthenticator Authenticator { get; set; } = new CloudAuthenticator();
    }
}
