namespace WelriVio.Services.Comm.TouchApps
{
    /// <summary>
    /// The touchapps account.
    /// </summary>
    public interface ITouchAppsAccount
    {
        /// <summary>
        /// ServiceUrl.
        /// </summary>
        string ServiceUrl { get; }

        /// <summary>
        /// SystemId.
        /// </summary>
        string SystemId { get; }

        /// <summary>
        /// UserName.
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// UserDisplayName.
        /// </summary>
        string UserDisplayName { get; set; }

        /// <summary>
        /// IdentityProvider.
        /// </summary>
        Utility.IdentityProvider IdentityProvider { get; set; }

        /// <summary>
        /// Gets or sets device Id.
        /// </summary>
        int? DeviceId { get; set; }

        /// <summary>
        /// Gets or sets is Pin Authentication.
        /// </summary>
        bool PinAuthentication { get; set; }

        /// <summary>
        /// Gets or sets scopeId.
        /// </summary>
        string ScopeId { get; set; }

        /// <summary>
        /// Gets or sets the BrandingCode
        /// </summary>
        string BrandingCode { get; set; }
    }
}
