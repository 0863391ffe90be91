/*
 * Holds the client's connection state: the base URL, the session id and authentication token,
 * cookies, the identity provider and the two-factor registry. It also keeps one optional
 * process-wide instance that InitializeContext sets, GetCurrent returns and
 * InvalidateContextInstance clears. AuthenticateSession signs in either by storing an OpenID
 * access token or by asking the authenticator for a basic token and session id, and then looks up
 * the server's user id. Reauthenticate renews whichever kind of session is active, and the logout
 * methods end the server or identity-provider session. Dev mode, try-me mode or a missing
 * authenticator make most network methods return early. SessionId and AuthenticationToken are
 * shared mutable state that every step rewrites.
 */
using System;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Weltador.Cloud.Client.Comm;
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Exceptions;
using Weltador.Cloud.Client.Interfaces;
using Weltador.Cloud.Client.Types;
using WelriVio.Utility;

namespace Weltador.Cloud.Client
{
    public class ContextProvider
    {
        /// <summary>
        /// Raised after the refresh call returns a non-null reply during an OpenID refresh,
        /// including a reply that cleared the tokens.
        /// </summary>
        public event EventHandler TokensRefreshed;
        public const string DefaultUrl = "https://cloud.vendor-host.example:8080";

        private readonly ICloudAuthenticator _authenticator;


        /// <summary>
        /// Appended to a base URL to form the address queried for identity-provider information.
        /// </summary>
        internal const string IPIEndpointSuffix = "/mob/ifsapplications/projection/v1/";

        /// <summary>
        /// The process-wide instance: set once by InitializeContext and cleared only by
        /// InvalidateContextInstance.
        /// </summary>
        private static ContextProvider _current;
        private TfaRegistry _tfaRegistry;
        /// <summary>
        /// Allows only one session renewal at a time; see Reauthenticate(string).
        /// </summary>
        private readonly SemaphoreSlim _renewal = new SemaphoreSlim(1, 1);

        public event EventHandler TfaRegistryChanged;


        #region Properties

        internal ClientInfo ClientInfo { get; }
        /// <summary>
        /// Starts as DefaultUrl and is replaced in the constructor only by a non-empty URL or the
        /// dev fallback.
        /// </summary>
        public string BaseUrl { get; } = DefaultUrl;
        internal string SessionId { get; set; }

        public string AuthenticationToken { get; set; }

        internal CookieContainer CookieContainer { get; }

        public ILogger Logger { get; }

        public bool DevMode { get; }

        /// <summary>
        /// True once both values are non-null. InvalidateSession leaves it true because it writes
        /// placeholders, while a failed OpenID refresh makes it false by nulling SessionId.
        /// </summary>
        public bool HasAuthenticated => SessionId != null && AuthenticationToken != null;
        public string SystemId { get; }
        public IdentityProvider IdentityProvider { get; private set; }
        public bool TryMeMode { get; set; }

        public string DeviceId { get; set; }

        /// <summary>
        /// The setter raises TfaRegistryChanged. InitializeContext writes the backing field
        /// directly, so no event fires there.
        /// </summary>
        public TfaRegistry TfaRegistry
        {
            get { return _tfaRegistry; }
            set
            {
                _tfaRegistry = value;
                TfaRegistryChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        private ContextProvider(ILogger logger, ClientInfo ci, string baseUrl, string systemId,
            ICloudAuthenticator authenticator, bool devMode, string deviceId)
        {
            _authenticator = authenticator;
            ClientInfo = ci;

            // The literal marker "#DEV#" passed as the base URL turns dev mode on even when
            // devMode is false.
            DevMode = devMode || "#DEV#".Equals(baseUrl);
            // In dev mode an empty URL or the dev marker falls back to the local port; otherwise an empty URL keeps
            // DefaultUrl.
            if (DevMode && (string.IsNullOrEmpty(baseUrl) || "#DEV#".Equals(baseUrl)))
            {
                baseUrl = "http://localhost:48080";
            }

            // Outside dev mode, a null or empty URL keeps DefaultUrl; for example
            // CreateContextInTryMeMode passes null and ends up with DefaultUrl.
            if (!string.IsNullOrEmpty(baseUrl))
            {
                BaseUrl = baseUrl;
            }

            SystemId = systemId;
            DeviceId = deviceId;
            // Each context gets its own cookie store.
            CookieContainer = new CookieContainer();
            Logger = logger;
        }


        /// <param name="deviceId">A custom device identifier if required</param>
        public static ContextProvider CreateContext(ILogger logger, ClientInfo ci, string baseUrl, string systemId,
            ICloudAuthenticator authenticator, bool devMode, string deviceId = null)
        {
            // Only ci is checked; CreateContextInTryMeMode, for one, passes a null authenticator.
            if (ci == null)
            {
                throw new ArgumentNullException("ci");
            }

            return new ContextProvider(logger, ci, baseUrl, systemId, authenticator, devMode, deviceId);
        }


        /// <summary>
        /// Makes the one process-wide context that GetCurrent returns until it is invalidated.
        /// </summary>
        public static void InitializeContext(ClientInfo ci, string baseUrl, string systemId, ICloudAuthenticator authenticator,
            bool devMode, TfaRegistry tfaRegistry, IdentityProvider identityProvider)
        {
            // A second initialization throws until InvalidateContextInstance clears the instance.
            if (_current != null)
            {
                throw new InvalidOperationException(LocalStrings.ERR_CONTEXTALREADYI);
            }

            // Uses the shared logger and no custom device id.
            var context = CreateContext(LoggerManager.Instance.Logger, ci, baseUrl, systemId, authenticator, devMode);
            context._tfaRegistry = tfaRegistry;
            // An identity provider whose Ipi is null or empty is dropped, so Reauthenticate later
            // takes the basic path.
            context.IdentityProvider = string.IsNullOrEmpty(identityProvider?.Ipi) ? null : identityProvider;
            _current = context;
        }

        public static bool IsContextInitialized()
        {
            return _current != null;
        }

        public static ContextProvider GetCurrent()
        {
            return _current ?? throw new InvalidOperationException(LocalStrings.ERR_CONTEXTNOTINIT);
        }

        public static void InvalidateContextInstance()
        {
            _current = null;
        }

        public static ContextProvider CreateContextInTryMeMode(ILogger logger, ClientInfo ci)
        {
            // With no URL, system id or authenticator, every method that checks TryMeMode or a
            // null authenticator returns early for this context.
            var ctx = CreateContext(logger, ci, null, null, null, false);
            ctx.TryMeMode = true;
            return ctx;
        }

        public async Task<IdentityProvider> GetIdentityProviderInformation(string baseUrl, string appName)
        {
            // Returns null without any network call in dev mode, in try-me mode, or when there is
            // no authenticator.
            if (DevMode || TryMeMode || _authenticator == null) return null;

            var info = await _authenticator.GetKeyCloakInfo(baseUrl + IPIEndpointSuffix);
            if (!string.IsNullOrEmpty(info))
            {
                // A non-empty reply is wrapped with a fixed client id; an empty or null reply
                // yields null.
                return new IdentityProvider(info) {ClientId = "WELTADOR_aurena_native"};
            }

            return null;
        }

        public async Task<string> GetIdentityProviderInformation()
        {
            if (DevMode || TryMeMode || _authenticator == null) return null;

            return await _authenticator.GetKeyCloakInfo(BaseUrl + IPIEndpointSuffix);
        }

        public async Task<string> GetUserName(string baseUrl, string authToken)
        {
            if (DevMode || TryMeMode || _authenticator == null) return null;

            // Update Session ID
            SessionId = authToken;

            // SessionId is set just above, before the proxy is built from this context.
            UsernameResource UsernameResource = new UsernameResource();
            var compRes = new CloudResourceProxy<UsernameResource>(this, UsernameResource);

            UsernameResource = (await compRes.ExecuteGetAsync(0, 1)).FirstOrDefault();
            // An empty result leaves UsernameResource null, so null is returned.
            return UsernameResource?.Value;
        }

        /// <summary>
        /// Returns the user id the server signed in, which with OpenID may differ from userName.
        /// </summary>
        public async Task<string> AuthenticateSession(string userName, string accessTokenOrPassword, IdentityProvider identityProvider)
        {
            // Dev mode is not checked here, so in dev mode the tokens are still stored but
            // GetUserName then returns null.
            if (TryMeMode || _authenticator == null) return null;

            if (identityProvider != null)
            {
                //we assume that an identity provider would be sent in when the accesstoken is not the password.
                SessionId = accessTokenOrPassword;
                AuthenticationToken = accessTokenOrPassword;
                IdentityProvider = identityProvider;
            }
            else
            {
                // Basic sign-in stores both the authentication token and the session id; its
                // errors propagate to the caller.
                await AuthenticateBasic(userName, accessTokenOrPassword);
            }

            // The lookup runs with whatever SessionId the branch above left behind.
            return await GetUserName(BaseUrl, SessionId);
        }
        public async Task LogoutTasSessionAsync()
        {
            if (DevMode || TryMeMode || _authenticator == null) return;
            try
            {
                // Sends a DELETE for the ClientSession resource; any failure is swallowed, so
                // logout does not throw.
                await
                    CallRequest<ClientSession>
                        .ForResource(this, new RequestContent<ClientSession>(new ClientSession()),
                            HttpMethodType.Delete).ExecuteRequestWithRetryAsync();
            }
            catch (Exception)
            {
                // No need to take any action but noted TAS session will be expired after the TAS timeout period.
            }
        }

        /// <summary>
        /// Same as LogoutTasSessionAsync; it returns that method's task.
        /// </summary>
        public Task LogoutTasSession()
        {
            return LogoutTasSessionAsync();
        }

        /// <summary>
        /// Same as LogoutIdpSessionAsync; it returns that method's task.
        /// </summary>
        public Task LogoutIDPSession(IdentityProvider identityProvider)
        {
            return LogoutIdpSessionAsync(identityProvider);
        }

        public async Task LogoutIdpSessionAsync(IdentityProvider identityProvider)
        {
            if (DevMode || TryMeMode || _authenticator == null) return;

            await _authenticator.LogoutFromIDP(identityProvider);
        }

        public async Task Reauthenticate()
        {
            // Dev mode is not checked, so renewal still runs in dev mode when an authenticator is
            // set.
            if (TryMeMode || _authenticator == null) return;

            // Uses an OpenID refresh when an identity provider is set; otherwise it gets a new
            // session id from the stored basic token.
            if (IdentityProvider != null)
            {
                await RefreshOpenIdAccessToken();
            }
            else
            {
                await ReauthenticateBasic();
            }
        }

        /// <summary>
        /// Renews the session a call was refused with, once: calls refused with it meanwhile wait for
        /// that renewal and are sent again with its session (each renewing the OpenID tokens again
        /// would save the refresh token twice at once).
        /// </summary>
        internal async Task Reauthenticate(string refusedSessionId)
        {
            await _renewal.WaitAsync().ConfigureAwait(false);
            try
            {
                // The check happens after the lock is taken. If another caller already renewed,
                // SessionId no longer matches and nothing is done. For example, when two calls are
                // refused with s1, the first renews to s2, and the second sees s2 and returns.
                if (SessionId == refusedSessionId)
                {
                    await Reauthenticate().ConfigureAwait(false);
                }
            }
            finally
            {
                // Released in finally, so a failed renewal, which throws, does not block later
                // callers.
                _renewal.Release();
            }
        }

        /// <summary>
        /// Stores the provider, then either refreshes when no token is given or takes the given
        /// token as both session id and authentication token.
        /// </summary>
        private async Task AuthenticateOpenId(IdentityProvider identityProvider, string accessToken)
        {
            IdentityProvider = identityProvider;

            // If an access token is not already provided, fetch a new one from an existing refresh token or throw in case
            // refresh process fails or no previous refresh token is available.
            if (accessToken == null)
            {
                await RefreshOpenIdAccessToken();
            }
            else
            {
                try
                {
                    SessionId = accessToken;
                    AuthenticationToken = accessToken;
                }
                catch (CloudException e)
                {
                    if (e.ShouldRetryAfterReauthentication)
                    {
                        await RefreshOpenIdAccessToken().ConfigureAwait(false);
                    }
                    else
                    {
                        throw e;
                    }
                }
            }
        }

        /// <summary>
        /// Requires IdentityProvider to be set, since it is dereferenced without a check.
        /// </summary>
        private async Task RefreshOpenIdAccessToken()
        {
            // If available, try to retrieve a new JWT token using the OpenId refresh token
            if (!string.IsNullOrEmpty(IdentityProvider.RefreshToken))
            {
                Logger.Information("Updating OpenID access token");
                // Only reached with a non-empty refresh token; otherwise the current access token
                // is used as it is.
                var tokenResponseInfo = await _authenticator.RefreshAccessToken(IdentityProvider);

                if (tokenResponseInfo != null)
                {
                    // A reply without an access token clears both tokens, which leads to the throw
                    // below.
                    if (string.IsNullOrEmpty(tokenResponseInfo.AccessToken))
                    {
                        IdentityProvider.RefreshToken = null;
                        IdentityProvider.AccessToken = null;
                    }
                    else
                    {
                        // The old refresh token is kept when the reply carries no new one.
                        if (!string.IsNullOrEmpty(tokenResponseInfo.RefreshToken))
                        {
                            IdentityProvider.RefreshToken = tokenResponseInfo.RefreshToken;
                        }

                        IdentityProvider.AccessToken = tokenResponseInfo.AccessToken;
                    }

                    TokensRefreshed?.Invoke(this, new RefreshTokenEventArgs());
                }
            }

            // For example, with no refresh token but a stored access token, that token becomes
            // both session id and authentication token without any request.
            if (!string.IsNullOrEmpty(IdentityProvider.AccessToken))
            {
                AuthenticationToken = IdentityProvider.AccessToken;
                SessionId = IdentityProvider.AccessToken;
            }
            else
            {
                AuthenticationToken = null;
            }

            if (AuthenticationToken == null)
            {
                // Clearing SessionId makes HasAuthenticated false before the Unauthorized error is
                // thrown.
                SessionId = null;
                throw CloudException.FromCause("ERROR_OPEN_ID_TOKEN_EXPIRED: New refresh token required",
                    HttpStatusCode.Unauthorized, null);
            }
        }

        public void InvalidateSession()
        {
            // Writes fixed placeholder strings instead of clearing the values.
            AuthenticationToken = "INVALID";
            SessionId = "session:INVALID";
        }


        private async Task AuthenticateBasic(string userName, string password)
        {

            // The token is stored before the session call, so if that call fails
            // AuthenticationToken is already replaced while SessionId keeps its old value.
            AuthenticationToken = _authenticator.GetAuthenticationToken(SystemId, userName, password, string.Empty);
            try
            {
                await Task.FromResult(true);
                SessionId = _authenticator.GetSessionID(this, AuthenticationToken);
            }
            catch (CloudException e)
            {
                // Multi-factor errors become NotSupportedException; any other CloudException is
                // rethrown with its original stack.
                if (e.ErrorType == CloudErrorType.Mfa || e.ErrorType == CloudErrorType.MfaRequired)
                {
                    throw new NotSupportedException("Two factor authentication is not supported with OAuth");
                }
                else
                {
                    throw;
                }
            }
        }


        /// <summary>
        /// Reuses the stored AuthenticationToken, so it needs AuthenticateBasic to have set one
        /// first.
        /// </summary>
        private async Task ReauthenticateBasic()
        {
            await Task.FromResult(true);
            // Fetch a new session id
            SessionId = _authenticator.GetSessionID(this, AuthenticationToken);
        }

        /// <summary>
        /// TAS logout resource
        /// </summary>
        [DataContract]
        private class ClientSession : BaseResource
        {
            /// <summary>
            /// Name of the resource that LogoutTasSessionAsync deletes.
            /// </summary>
            private const string TasLogoutResourceName = "Weltador.Cloud.BaseResources.ClientSession";

            public override string ResourceName => TasLogoutResourceName;
        }
    }
}
