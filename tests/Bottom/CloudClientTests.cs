/*
 * Tests of the cloud client's HTTP layer against a LoopbackServer that replays queued replies and
 * records each request. They cover signing in and reusing the session the server returns, renewing
 * a refused session once, turning error headers and OData error bodies into typed CloudExceptions,
 * and a connection error when nothing is listening. CreateContext sets the test platform before it
 * builds a context for the server's address. CountingAuthenticator makes tokens and session IDs
 * into plain text, so the headers can be compared exactly. Replies are used in arrival order, so
 * the Enqueue calls must follow the order of the calls the client makes.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Weltador.Cloud.Client;
using Weltador.Cloud.Client.Comm;
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Exceptions;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Bottom
{
    public class CloudClientTests
    {
        /// <summary>
        /// Builds readable credentials: the token joins system, user and password with ^, and each
        /// session ID appends a running count, so a header shows which session it came from.
        /// </summary>
        private sealed class CountingAuthenticator : ICloudAuthenticator
        {
            /// <summary>
            /// Counts GetSessionID calls, so the first session ends in #1.
            /// </summary>
            public int Sessions;
            public string GetAuthenticationToken(string systemId, string userName, string password, string certificationString) => systemId + "^" + userName + "^" + password;
            public string GetSessionID(ContextProvider context, string authenticationToken) => "authenticate:" + authenticationToken + "#" + ++Sessions;
            public Task<string> GetKeyCloakInfo(string url) => Task.FromResult<string>(null);
            public Task<TokenResponseInfo> RefreshAccessToken(IdentityProvider identityProvider) => Task.FromResult(new TokenResponseInfo());
            public Task LogoutFromIDP(IdentityProvider identityProvider) => Task.CompletedTask;
        }

        private static ContextProvider CreateContext(string baseUrl, ICloudAuthenticator authenticator = null)
        {
            // Sets the test platform as the process's provider if none is set yet.
            TestPlatform.Ensure();
            var clientInfo = new ClientInfo { AppName = "mWorkOrder", AppVersion = "1.0", ClientAppVendor = "WELTADOR", ProtocolVersion = "4.10" };
            return ContextProvider.CreateContext(null, clientInfo, baseUrl, "SYS", authenticator, false);
        }

        [Fact]
        public async Task SignIn_SendsTheCredentialAndAppHeaders_ThenUsesTheSessionTheServerOpens()
        {
            using (var server = new LoopbackServer())
            {
                // The first reply answers the sign-in with the user ALICE and returns session:S1
                // in the authorization header; the second reply answers the activation.
                server.Enqueue(200, "{\"@odata.context\":\"x\",\"value\":\"ALICE\"}", (WELTADORCloudHttpHeaderFields.AuthorizationHeader, "session:S1"));
                server.Enqueue(200, "{\"value\":[{\"DeviceId\":42}]}");
                var context = CreateContext(server.BaseUrl, new CountingAuthenticator());

                var user = await context.AuthenticateSession("alice", "secret", null);
                var activated = (await new CloudResourceProxy<ActivateResource>(context, new ActivateResource()).ExecutePostAsync(0, 1)).Single();

                Assert.Equal("ALICE", user);
                Assert.Equal(42, activated.DeviceId);
                // The activation call carries the session that the server returned, not a newly
                // made one.
                Assert.Equal("session:S1", server.Requests[1].Headers[WELTADORCloudHttpHeaderFields.AuthorizationHeader]);
                var request = server.Requests[0];
                Assert.Equal("GET", request.Method);
                Assert.StartsWith("/mob/", request.PathAndQuery);
                Assert.EndsWith("/projection/v1/MobileClientRuntime.svc/GetCurrentUserId()", request.PathAndQuery);
                // Traced: system SYS, user alice and password secret give the token
                // SYS^alice^secret, and the first session adds #1.
                Assert.Equal("authenticate:SYS^alice^secret#1", request.Headers[WELTADORCloudHttpHeaderFields.AuthorizationHeader]);
                // The app header joins AppName and AppVersion with a slash.
                Assert.Equal("mWorkOrder/1.0", request.Headers[WELTADORCloudHttpHeaderFields.AppInfoHeader]);
                Assert.Equal("WELTADOR", request.Headers[WELTADORCloudHttpHeaderFields.ClientAppVendorHeader]);
                Assert.Equal("4.10", request.Headers[WELTADORCloudHttpHeaderFields.AppProtocolHeader]);
            }
        }

        [Fact]
        public async Task RefusedSession_IsRenewedOnceAndTheCallSentAgain()
        {
            using (var server = new LoopbackServer())
            {
                // The first sign-in is refused with a 401, and the queued second reply succeeds.
                server.Enqueue(401);
                server.Enqueue(200, "{\"value\":\"BOB\"}");
                var authenticator = new CountingAuthenticator();
                var context = CreateContext(server.BaseUrl, authenticator);

                var user = await context.AuthenticateSession("bob", "pw", null);

                Assert.Equal("BOB", user);
                // Two sessions mean the refusal caused exactly one renewal, and the resent call
                // carries #2.
                Assert.Equal(2, authenticator.Sessions);
                Assert.Equal("authenticate:SYS^bob^pw#2", server.Requests[1].Headers[WELTADORCloudHttpHeaderFields.AuthorizationHeader]);
            }
        }

        /// <summary>
        /// The second case answers 200, so the app error header alone is enough to fail the call.
        /// </summary>
        [Theory]
        [InlineData(401, WELTADORCloudHttpHeaderFields.CloudAuthorizationErrorHeader, "AUTHENTICATION_INVALID_CREDENTIALS: Invalid username/password", CloudErrorType.AuthenticationInvalidCredentials)]
        [InlineData(200, WELTADORCloudHttpHeaderFields.AppErrorHeader, "MOBILE_DEVICE_APP_DISABLED", CloudErrorType.Generic)]
        public async Task ErrorHeader_BecomesCloudExceptionOfItsType(int status, string header, string value, CloudErrorType expected)
        {
            using (var server = new LoopbackServer())
            {
                // The body is valid and a message id header of 77 comes with the error header, so
                // the exception comes from the headers alone.
                server.Enqueue(status, "{\"value\":\"X\"}", (header, value), (WELTADORCloudHttpHeaderFields.CloudMessageIdHeader, "77"));
                var proxy = new CloudResourceProxy<UsernameResource>(CreateContext(server.BaseUrl), new UsernameResource());

                var ex = await Assert.ThrowsAsync<CloudException>(() => proxy.ExecuteGetAsync(0, 1));

                Assert.Equal(expected, ex.ErrorType);
                Assert.Equal((HttpStatusCode)status, ex.StatusCode);
                // Only the code before the colon must appear; the app error value has no colon, so
                // all of it is checked.
                Assert.Contains(value.Split(':')[0], ex.Message);
                Assert.Equal("77", ex.ErrorInfo.MessageId);
                Assert.False(ex.ShouldRetryAfterReauthentication);
            }
        }

        [Fact]
        public async Task ODataErrorBody_BecomesCloudExceptionWithCodeAndDetails()
        {
            using (var server = new LoopbackServer())
            {
                // A 400 reply with an OData error object: its code goes into the message, and each
                // details entry goes into ErrorInfo.Details.
                server.Enqueue(400, "{\"error\":{\"code\":\"DEVICE_APP_NOT_ACTIVATED\",\"message\":\"Not activated\",\"details\":[{\"code\":\"D1\",\"message\":\"Device 5\"}]}}");
                var proxy = new CloudResourceProxy<ActivateResource>(CreateContext(server.BaseUrl), new ActivateResource { Brand = "" });

                var ex = await Assert.ThrowsAsync<CloudException>(() => proxy.ExecutePostAsync(0, 1));

                Assert.Equal(CloudErrorType.Generic, ex.ErrorType);
                Assert.Equal(HttpStatusCode.BadRequest, ex.StatusCode);
                Assert.Contains("DEVICE_APP_NOT_ACTIVATED", ex.Message);
                Assert.Equal("Device 5", ex.ErrorInfo.Details.Single().Message);
                Assert.False(ex.ShouldRetry);
                // The empty Brand is still written into the posted JSON, not left out.
                Assert.Contains("\"Brand\":\"\"", server.Requests.Single().Body);
            }
        }

        [Fact]
        public async Task UnreachableServer_IsARetryableConnectionError()
        {
            // The server is disposed at once, so nothing is listening on its port when the proxy
            // calls it.
            string baseUrl;
            using (var server = new LoopbackServer())
                baseUrl = server.BaseUrl;
            var proxy = new CloudResourceProxy<UsernameResource>(CreateContext(baseUrl), new UsernameResource());

            var ex = await Assert.ThrowsAsync<CloudException>(() => proxy.ExecuteGetAsync(0, 1));

            Assert.Equal(CloudErrorType.ConnectionError, ex.ErrorType);
            // A connection failure is marked retryable, unlike the error replies above.
            Assert.True(ex.ShouldRetry);
        }
    }
}
