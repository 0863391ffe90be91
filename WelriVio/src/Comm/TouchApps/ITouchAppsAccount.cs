using WelriVio.Utility;

namespace WelriVio.Comm.TouchApps
{
    /// <summary>
    /// Interface for TouchApps webservice account information
    /// </summary>
    public interface ITouchAppsAccount
    {
        /// <summary>
        /// URL of the service
        /// </summary>
        string ServiceUrl { get; }
        /// <summary>
        /// A unique identity of the system
        /// </summary>
        string SystemId { get; }
        /// <summary>
        /// Username of the user
        /// </summary>
        string UserName { get; }
        /// <summary>
        /// Display name of the user
        /// </summary>
        string UserDisplayName { get; set; }
        /// <summary>
        /// Identity provider
        /// </summary>
        IdentityProvider IdentityProvider { get; set; }
        /// <summary>
        /// Device id
        /// </summary>
        int? DeviceId { get; set; }
        /// <summary>
        /// Flag indicating whether PIN authentication is enabled
        /// </summary>
        bool PinAuthentication { get; set; }
        /// <summary>
        /// Scope id, if available
        /// </summary>
        string ScopeId { get; set; }
        /// <summary>
        /// Gets or sets the server version
        /// </summary>
        string ServerVersion { get; set; }
        /// <summary>
        /// Gets or sets the branding code, this code is used to retrieve the client branding settings which should be applied when the user is connected to the service
        /// </summary>
        string BrandingCode { get; set; }
    }
}
