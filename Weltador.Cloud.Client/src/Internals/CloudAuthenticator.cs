/*
 * Builds sign-in tokens and session ids for the cloud client, and talks to an OpenID identity
 * provider over the shared HTTP client. GetAuthenticationToken needs an initialized context. It
 * looks up the server's public key through a single-response resource proxy, keeps it per base
 * URL, then hands the credentials to the platform provider. The identity-provider calls all go
 * through SendAsync, which owns and disposes each request and throws for error replies unless
 * their status is accepted.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Weltador.Cloud.Client.Comm;
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Exceptions;
using WelriVio.Utility;

namespace Weltador.Cloud.Client.Internals
{
    /// <summary>
    /// Basic sign-in sends "authenticate:" with a token of system id, user and the password
    /// encrypted with the server's public key (the platform encrypts); OpenID tokens are renewed
    /// and ended at the identity provider's endpoints.
    /// </summary>
    internal sealed class CloudAuthenticator : ICloudAuthenticator
    {
        /// <summary>
        /// Keys are stored per server base URL and shared by concurrent sign-ins. Under a race
        /// GetOrAdd may run the fetch more than once, but only one key is kept per URL.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _publicKeys = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// The server is the current context's; its public key is asked for once per server.
        /// </summary>
        public string GetAuthenticationToken(string systemId, string userName, string password, string certificationString)
        {
            // Without an initialized context there is no server to take the key from, so this
            // fails before any network call.
            if (!ContextProvider.IsContextInitialized())
            {
                throw new InvalidOperationException(LocalStrings.ERR_CONTEXTNOTINIT);
            }

            var context = ContextProvider.GetCurrent();
            // The async fetch runs on a pool task and is waited on, because GetOrAdd's factory is
            // synchronous. A fetch that throws leaves nothing cached, so the next call tries
            // again.
            var publicKey = _publicKeys.GetOrAdd(context.BaseUrl, _ => Task.Run(() => FetchPublicKeyAsync(context)).GetAwaiter().GetResult());
            return PlatformServices.Provider.GetAuthenticationToken(systemId, userName, password, publicKey, certificationString);
        }

        public string GetSessionID(ContextProvider context, string authenticationToken)
        {
            // The session id is the token with the header field's prefix in front; the context
            // argument is not used.
            return WELTADORCloudHttpHeaderFields.Authenticate + authenticationToken;
        }

        public async Task<string> GetKeyCloakInfo(string url)
        {
            using (var response = await SendAsync(new HttpRequestMessage(HttpMethod.Get, url)).ConfigureAwait(false))
            {
                // SendAsync passes a 404 through, and it is read here as no information, giving
                // null rather than an error.
                return response.StatusCode == HttpStatusCode.NotFound ? null : await response.GetStringContent().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A refresh token the provider refuses gives an empty answer, so the caller asks the user
        /// to sign in again.
        /// </summary>
        public async Task<TokenResponseInfo> RefreshAccessToken(IdentityProvider identityProvider)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, identityProvider.TokenEndpoint)
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "grant_type", "refresh_token" },
                    { "refresh_token", identityProvider.RefreshToken },
                    { "client_id", identityProvider.ClientId },
                })
            };
            // 400 and 401 are accepted so a refused refresh token reaches the IsSuccess check
            // instead of throwing.
            using (var response = await SendAsync(request, HttpStatusCode.BadRequest, HttpStatusCode.Unauthorized).ConfigureAwait(false))
            {
                if (!response.IsSuccess)
                {
                    return new TokenResponseInfo();
                }
                return JsonConvert.DeserializeObject<TokenResponseInfo>(await response.GetStringContent().ConfigureAwait(false));
            }
        }

        public async Task LogoutFromIDP(IdentityProvider identityProvider)
        {
            // With no provider or no logout endpoint there is nothing to end remotely, so the call
            // does nothing.
            if (string.IsNullOrEmpty(identityProvider?.LogoutEndpoint))
            {
                return;
            }

            var request = new HttpRequestMessage(HttpMethod.Post, identityProvider.LogoutEndpoint)
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "client_id", identityProvider.ClientId },
                    { "refresh_token", identityProvider.RefreshToken },
                })
            };
            (await SendAsync(request).ConfigureAwait(false)).Dispose();
        }

        private static async Task<string> FetchPublicKeyAsync(ContextProvider context)
        {
            // The first result's Value is the key; an empty result list gives null here.
            var key = (await new CloudResourceProxy<PublicKeyResource>(context, new PublicKeyResource()).ExecuteGetAsync(0, 1).ConfigureAwait(false)).FirstOrDefault()?.Value;
            if (string.IsNullOrEmpty(key))
            {
                // An empty or missing key throws with status OK because the call itself succeeded;
                // GetOrAdd then stores nothing.
                throw new CloudException(LocalStrings.NoPublicKey, CloudErrorType.Generic, HttpStatusCode.OK);
            }
            return key;
        }

        /// <summary>
        /// Sends a call to the identity provider; a reply reporting an error throws unless its
        /// status is one of those accepted (404 is always accepted).
        /// </summary>
        private static async Task<CallResponse> SendAsync(HttpRequestMessage request, params HttpStatusCode[] accepted)
        {
            HttpResponseMessage message;
            // The request is disposed once it is sent, so callers hand it over and must not reuse
            // it.
            using (request)
            {
                message = await CloudHttp.SendAsync(CloudHttp.Shared, request, HttpCompletionOption.ResponseContentRead, CancellationToken.None).ConfigureAwait(false);
            }

            var response = new CallResponse(message);
            // A failing status only throws when GetErrorAsync finds an error in the reply; a null
            // error lets the response through to the caller.
            if (response.StatusCode != HttpStatusCode.NotFound && !accepted.Contains(response.StatusCode))
            {
                var error = await response.GetErrorAsync().ConfigureAwait(false);
                if (error != null)
                {
                    // The response is disposed before throwing because the caller never receives
                    // it.
                    response.Dispose();
                    throw error;
                }
            }
            return response;
        }

        /// <summary>
        /// Its name is resolved under the projection root, and its reply is read as one object
        /// whose "value" member fills Value.
        /// </summary>
        [DataContract]
        private class PublicKeyResource : BaseResource
        {
            public override string ResourceName => "MobileClientRuntime.svc/GetPublicKey()";

            public override bool SingleResponse => true;

            [DataMember(Name = "value")]
            public string Value { get; set; }
        }
    }
}
