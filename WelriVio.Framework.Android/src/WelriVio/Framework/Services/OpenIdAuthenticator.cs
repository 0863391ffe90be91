/*
 * Runs an OpenID Connect authorization-code flow through AppAuth. AuthenticateAndGetAccessToken
 * creates an AuthorizationService for the current activity and, when the provider has a client id,
 * starts the browser request in a custom tab. It then awaits a TaskCompletionSource. The redirect
 * reaches OpenIdAuthCallbackActivity through a pending intent. HandlePostOpenIdAuth receives the
 * authorization response and starts the code-for-token exchange, and ReceivedTokenResponse
 * completes the source with the tokens or an exception. The service, provider and source fields
 * hold a single flow's state and are cleared when the call ends, so calls must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using AndroidX.Core.Content;
using WelriVio.Utility;
using OpenId.AppAuth;
using WelriVio.Framework.App;
using WelriVio.Framework.UI.Activities;
using WelriVio.UI.Services;

namespace WelriVio.Framework.Services
{
    [Activity]
    public sealed class OpenIdAuthenticator : IOpenIdAuthenticator
    {
        private readonly string _redirectUri;
        private readonly ILogger _logger;
        private readonly IActivityService _activityService;

        private AuthorizationService _authService;
        private IdentityProvider _identityProvider;
        /// <summary>
        /// The callbacks complete this source, which resumes the awaiting
        /// AuthenticateAndGetAccessToken.
        /// </summary>
        private TaskCompletionSource<TokenResponseInfo> _authTcs;

        public OpenIdAuthenticator(ITouchApp app, ILogger logger, IActivityService activityService)
        {
            _redirectUri = app.RedirectUri;
            _logger = logger;
            _activityService = activityService;
        }

        public async Task<TokenResponseInfo> AuthenticateAndGetAccessToken(IdentityProvider identityProvider, string loginHint = "")
        {
            try
            {
                _authService = new AuthorizationService(_activityService.CurrentActivity);
                _identityProvider = identityProvider;

                _authTcs = new TaskCompletionSource<TokenResponseInfo>();

                // The endpoints come straight from the identity provider rather than a discovery
                // document. No registration endpoint is given.
                var serviceConfig = new AuthorizationServiceConfiguration(
                    Android.Net.Uri.Parse(_identityProvider.AuthorizationEndpoint.ToString()),
                    Android.Net.Uri.Parse(_identityProvider.TokenEndpoint),
                    null);

                _logger.Trace("OpenId: Configuration retrieved, proceding");

                if(_identityProvider.ClientId is not null) 
                {
                    MakeAuthRequest(serviceConfig, loginHint, _identityProvider.Scope);
                }
                else
                {
                    _authTcs.TrySetResult(null);
                }

                // Completes when HandlePostOpenIdAuth or ReceivedTokenResponse sets the
                // result; when ClientId is null no request is made and the result is null.
                return await _authTcs.Task;
            }
            catch (AuthorizationException ex)
            {
                _logger.HandleException(ExceptionType.InvalidOperation, ex);
                throw;
            }
            finally
            {
                // A dispose failure is only logged, so it cannot replace the call's result or
                // exception.
                try
                {
                    _authService?.Dispose();
                }
                catch (Exception ex)
                {
                    _logger.HandleException(ExceptionType.InvalidOperation, ex);
                }
                _authService = null;
                _authTcs = null;
            }
        }
        
        /// <summary>
        /// The request asks for the "code" response type and adds one extra parameter, whose name
        /// is the provider's ResourceName and whose value is its Resource.
        /// </summary>
        private void MakeAuthRequest(AuthorizationServiceConfiguration serviceConfig, string loginHint, string scope = "openid profile email")
        {
            var additionalParameters = new Dictionary<string, string>();
            additionalParameters.Add(_identityProvider.ResourceName, _identityProvider.Resource);
            var authRequestBuilder = new AuthorizationRequest.Builder(serviceConfig, _identityProvider.ClientId, "code", Android.Net.Uri.Parse(_redirectUri))
                                     .SetScope(scope)
                                     .SetAdditionalParameters(additionalParameters);

            var authRequest = authRequestBuilder.Build();
            // The "login" prompt asks the server to authenticate the user again instead of reusing
            // a session.
            authRequest.Prompt = "login";
            if (!string.IsNullOrEmpty(loginHint))
            {
                authRequest.LoginHint = loginHint;
            }

            var color = new Color(ContextCompat.GetColor(_activityService.CurrentActivity, Resource.Color.WeltadorPurple));

            _logger.Trace($"OpenId: Making auth request to {serviceConfig.AuthorizationEndpoint}");

            var intent = new Intent(_activityService.CurrentActivity, typeof(OpenIdAuthCallbackActivity));
            // The same mutable pending intent serves as both the completion and the cancel intent.
            // Mutability lets the response be added to it, and the request's hash code serves as
            // the request code.
            var pendingIntent = PendingIntent.GetActivity(_activityService.CurrentActivity, authRequest.GetHashCode(), intent, PendingIntentFlags.Mutable);
            
            _authService.PerformAuthorizationRequest(authRequest, pendingIntent, pendingIntent, _authService.CreateCustomTabsIntentBuilder().SetToolbarColor((int) color).Build());
        }

        internal void HandlePostOpenIdAuth(AuthorizationResponse response, AuthorizationException authEx)
        {
            _logger.Trace("OpenId: Received AuthorizationResponse.");

            // With no response, the flow completes with a null result instead of an error when
            // there is no exception or when the exception has type 0 and code 1. For example, a
            // null response with a null exception returns null.
            if (response is null && (authEx is null || (authEx.Type == 0 && authEx.Code == 1)))
            {
                _authTcs.TrySetResult(null);
                return;
            }

            try
            {
                // Any other exception becomes an UnauthorizedAccessException carrying its text,
                // which the catch below places on the completion source.
                if (!(authEx is null))
                {
                    throw new UnauthorizedAccessException(authEx.ToString());
                }

                var authState = new AuthState();
                authState.Update(response, null);
                // The token exchange runs asynchronously. The auth state built from the
                // authorization response is captured so the callback can merge the token response
                // into it.
                _authService.PerformTokenRequest(response.CreateTokenExchangeRequest(), (tokenResponse, authException) => ReceivedTokenResponse(authState, tokenResponse, authException));
            }
            catch (Exception ex)
            {
                _authTcs.SetException(ex);
            }
        }

        private void ReceivedTokenResponse(AuthState authState, TokenResponse tokenResponse, AuthorizationException authEx)
        {
            _logger.Trace("OpenId: Token request complete");

            try
            {
                // The auth state is updated before the error check, and the three tokens are then
                // read from it rather than from the raw response.
                authState.Update(tokenResponse, authEx);

                if (!(authEx is null))
                {
                    throw new UnauthorizedAccessException(authEx.ToString());
                }

                var tokenResponseInfo = new TokenResponseInfo()
                {
                    IdToken = authState.IdToken,
                    AccessToken = authState.AccessToken,
                    RefreshToken = authState.RefreshToken
                };

                _authTcs.SetResult(tokenResponseInfo);
            }
            catch (Exception ex)
            {
                _authTcs.SetException(ex);
            }
        }

        public Task<TokenResponseInfo> GetDirectAccessToken(IdentityProvider identityProvider, string username, string password)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The PIN prompt is delegated to the offline PIN code dialog with the given message.
        /// </summary>
        public Task<string> GetUserPinCodeAsync(string message)
        {
            return WelriVio.Framework.UI.Dialogs.OfflinePinCodeDialog.Show(message);
        }
    }
}
