using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Weltador.Cloud.Client;
using WelriVio.Comm;
using WelriVio.Comm.TouchApps;
using WelriVio.Utility;
using Unity;

namespace WelriVio.Framework
{
    /// <summary>
    /// The account and session lifecycle of the app, which can also resolve services.
    /// </summary>
    public interface ITouchApp : IResolver
    {
        #region Accounts

        /// <summary>
        /// All accounts known on the device, whether logged in or not.
        /// </summary>
        IEnumerable<TouchAppAccount> Accounts { get; }

        /// <summary>
        /// Gets the current session id, if not logged in; null
        /// </summary>
        Session CurrentSession { get; }

        /// <summary>
        /// Null when no account is logged in, in line with CurrentSession.
        /// </summary>
        TouchAppAccount CurrentAccount { get; }

        /// <summary>
        /// Verifies the service url and system, and if ok: activates a new account and automatically
        /// triggers login to the account according to whether the device demonstration mode is used.
        /// </summary>
        Task<TouchAppAccount> ActivateNewAccount(string serviceUrl, string systemId, string userName, string password);

        /// <summary>
        /// Create a TouchAppAccount.
        /// </summary>
        /// <param name="serviceUrl">Name of the Server URL.</param>
        /// <param name="systemId">Name of the System.</param>
        /// <param name="identityProvider">The Identity Provider parameters.</param>
        /// <returns>An instance of the TouchAppAccount class.</returns>
        TouchAppAccount CreateTouchAppAccount(
            string serviceUrl,
            string systemId, 
            IdentityProvider identityProvider = null);

        /// <summary>
        /// Create a touch app account in UMA with a profile read from the server.
        /// </summary>
        /// <param name="account">TouchAppAccount info</param>
        /// <param name="password">Password for the user</param>
        /// <param name="isOpenId">Flag to indicate if open id authentication</param>
        /// <param name="tokenResponse">Token response information for OpenId authentication</param>
        /// <returns>Async TouchAppAccount task.</returns>
        Task Activate(TouchAppAccount account, 
            string password, 
            bool isOpenId = false, 
            TokenResponseInfo tokenResponse = null, 
            string pinCode = "",
            bool isRelogin = false);

        /// <summary>
        /// Handle post open id authentication.  Convert tokenresponse into session values.
        /// </summary>
        /// <param name="tokenResponse">Tokenresponse information.</param>
        /// <param name="systemId">Name of the System.</param>
        /// <param name="serviceUrl">Service url of the server</param>
        /// <param name="identityProvider">Name of the Identity Provider.</param>
        /// <returns>TouchAppAccount> TouchAppAccount object with user info in it</returns>
        Task HandlePostOpenIdAuthentication(
                    TokenResponseInfo tokenResponse,
                    string systemId,
                    string serviceUrl,
                    IdentityProvider identityProvider);

        /// <summary>
        /// Initializes/Opens a UMA database for as account using the specified password.
        /// </summary>
        /// <param name="account"></param>
        /// <param name="dbPassword"></param>
        Task Login(TouchAppAccount account, string dbPassword);

        /// <summary>
        /// Initializes/Opens a UMA database for as account using the openid authentication.
        /// </summary>
        /// <param name="account">A reference to the user account.</param>
        /// <param name="dbPassword">Db Password</param>
        /// <param name="password">Password or Pin code</param>
        /// <param name="identityProvider">A reference to the Identity Provider</param>
        /// <param name="tokenResponse">A reference to the Token reponse info</param>
        Task LoginOpenId(
            TouchAppAccount account,
            string dbPassword,
            string password,
            IdentityProvider identityProvider = null,
            TokenResponseInfo tokenResponse = null);

        /// <summary>
        /// Sets the pin code for the user account.  If successful, the pin code is saved in the 
        /// account DB, but not to the file, since setting the pin code is done after the DB is opened.
        /// If pinCode is null, then remove the pin code from both the DB and the file (if it exists).
        /// </summary>
        Task<bool> SetPinCode(TouchAppAccount account, string pinCode);

        /// <summary>
        /// Change password (on cloud) and initiate login on given account with user credentials as well
        /// as openID Authentication.
        /// </summary>
        Task ChangePasswordAndLogin(TouchAppAccount account, string password, string newPassword);

        /// <summary>
        /// Change password (on cloud) while current account is logged in.
        /// </summary>
        Task ChangePassword(string newPassword);

        /// <summary>
        /// Deactivate an account.  THis will only do a logout - the database remains on the device.
        /// </summary>
        Task Deactivate(TouchAppAccount account);

        /// <summary>
        /// Remove a user account, the database on the device and the stored file with user/password if any.
        /// </summary>
        Task RemoveAccount(TouchAppAccount account);

        /// <summary>
        /// Get IdentityProvider from Map via webclient.
        /// </summary>
        /// <param name="serviceUrl">Server Url</param>
        /// <param name="systemId">Name of system id</param>
        /// <param name="isDevScaffold">In developer mode.</param>
        /// <returns>Identity provider</returns>
        Task<string> GetIdentityProviderInformation(
            string serviceUrl, 
            string systemId, 
            bool isDevScaffold);

        #endregion

        #region Log out/demo mode

        /// <summary>
        /// Log out of the current account.
        /// </summary>
        Task LogoutAsync();

        /// <summary>
        /// Login with the first account and change the demo flag.
        /// </summary>
        Task LoginDemoMode();
        #endregion

        /// <summary>
        /// These values are fixed for the app and not tied to any account.
        /// </summary>
        bool DebugBuild { get; }

        string RedirectUri { get; }

        bool DisablePinCode { get; }

        /// <summary>
        /// The app's user-friendly name, from its registration.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Shows the app's start for the current session, as when the session became ready.
        /// </summary>
        void NavigateToApp();

        /// <summary>
        /// Writes a message of the given type (a MessageType name) to the client log.
        /// </summary>
        Task AddClientLog(string message, string messageType);
    }
}
