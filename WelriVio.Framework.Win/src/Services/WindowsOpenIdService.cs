/*
 * Runs a PKCE sign-in for the Windows app in two steps. AuthenticateAndGetAccessToken builds an
 * authorization URL with a fresh code challenge, opens it in the default browser and returns null.
 * When the browser hands control back, HandlePostAuth takes the code from the returned URL, trades
 * it at the token endpoint together with the matching code verifier, and passes the tokens to the
 * app. The provider, verifier and redirect URI are kept in static fields, so the first call must
 * come before the second. Pkce, Base64Url and Hash produce the verifier and the challenge.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using WelriVio.Data;
using WelriVio.Framework;
using WelriVio.Framework.UI.Dialogs;
using WelriVio.UI.Services;
using WelriVio.Utility;

using Unity;

using Windows.ApplicationModel;
using Windows.Security.Cryptography;
using Windows.System;
using Windows.Web.Http;
using Windows.ApplicationModel.AppService;
using Windows.UI.Popups;
using System.Linq;

#endregion Using Directives

namespace WelriVio.Framework.Services
{
    public class WindowsOpenId : IOpenIdAuthenticator
	{
        /// <summary>
        /// Static, so values set when sign-in starts are still there when HandlePostAuth runs, even
        /// on a different instance.
        /// </summary>
        private static IdentityProvider _identityProvider;
        private static TokenResponseInfo _tokenResponse;

        private static ITouchApp _app;
        private ILogger _logger;
        private ISettings _settings;
        private IDialogService _dialogService;

        private const string SettingsGroup = "Login";
        private const string UserNameSettingName = "UserName";

        private static string _systemId;
        private static string _serviceUrl;

        private static Pkce _pkce;
        private static string _redirectUri;
        public string RedirectUri { get; }

        public WindowsOpenId(string systemId, string serviceUrl)
        {
            Resolver.BuildUp(this);
            _systemId = systemId;
            _serviceUrl = serviceUrl;
        }

        /// <summary>
        /// Marked for the Unity container rather than called directly here; settings stay null when
        /// no ISettings is passed, and the db argument is not kept.
        /// </summary>
        [InjectionMethod]
        public void Initialize(ITouchApp app, ILogger logger, IDialogService dialogService, ISettings appSettings, IDatabaseController db)
        {
            _app = app;
            _logger = logger;
            _dialogService = dialogService;

            if (appSettings != null) _settings = appSettings.GetSubGroup(SettingsGroup);
        }

        /// <summary>
        /// Opens the sign-in page in the browser. The token comes back through HandlePostAuth when
        /// the browser returns to the app, so the task itself gives null.
        /// </summary>
        public async Task<TokenResponseInfo> AuthenticateAndGetAccessToken(IdentityProvider identityProvider, string loginHint = "")
        {
            _identityProvider = identityProvider;

            // When the app disables PIN codes this sets PinAuthentication to false; otherwise the
            // provider's own value is left unchanged.
            if (_app.DisablePinCode) _identityProvider.PinAuthentication = !_app.DisablePinCode;

            await Package.Current.GetAppListEntriesAsync();
           
            // The same trimmed string is sent as redirect_uri in both the authorization URL and
            // the token request, which the code exchange needs to match.
            _redirectUri = _app.RedirectUri.TrimEnd('/');

            await Launcher.LaunchUriAsync(new Uri(GetTokenRequestString(loginHint, new Uri(_redirectUri))));
            return null;
        }

        /// <summary>
        /// Direct username and password sign-in is not offered here.
        /// </summary>
        public Task<TokenResponseInfo> GetDirectAccessToken(IdentityProvider identityProvider, string username, string password)
        {
            throw new NotSupportedException();
        }
        
        /// <summary>
        /// async void, so callers can neither await it nor catch its errors. Any failure in the
        /// exchange becomes a Login Error alert, while a cancelled sign-in returns silently. It
        /// relies on AuthenticateAndGetAccessToken having set the provider, verifier and redirect
        /// URI first.
        /// </summary>
        public async void HandlePostAuth(string result)
        {
            if (IsCancelled(result)) return;
            try
            {
                var code = GetCode(result);
                if (string.IsNullOrEmpty(code)) throw new InvalidOperationException("No authorization code was returned.");
                _tokenResponse = await GetTokenResponse(code);
                await _app.HandlePostOpenIdAuthentication(_tokenResponse, _systemId, _serviceUrl, _identityProvider);
            }
            catch (Exception ex)
            {
                result = ex.Message;
                if (result != null && _dialogService != null)
                    await _dialogService.Alert("Login Error", result, false);
            }
        }

        private static async Task<TokenResponseInfo> GetTokenResponse(string code)
        {
            // An empty code gives null. A non-OK status or a thrown error falls through to the
            // final return and gives an empty TokenResponseInfo instead.
            if (string.IsNullOrEmpty(code)) return null;
            var result = new TokenResponseInfo();
            var token_url = _identityProvider.TokenEndpoint;
            var values = new Dictionary<string, string>
            {
                { "client_id", _identityProvider.ClientId },
                { "code", code },
                { "grant_type", "authorization_code" },
                { "code_verifier", _pkce.CodeVerifier },
                { "redirect_uri", _redirectUri },
            };

            var httpContent = new HttpFormUrlEncodedContent(values);

            using (var client = new HttpClient()) 
            {
                try
                {
                    var res = await client.PostAsync(new Uri(token_url), httpContent);

                    if (res.StatusCode == Windows.Web.Http.HttpStatusCode.Ok)
                    {
                        var json = await res.Content.ReadAsStringAsync();

                        result = new TokenResponseInfo();

                        // The JSON text is turned back into UTF-8 bytes because
                        // DataContractJsonSerializer reads from a stream.
                        var ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(json));
                        var ser = new DataContractJsonSerializer(result.GetType());
                        result = ser.ReadObject(ms) as TokenResponseInfo;
                        ms.Flush();

                        return result;
                    }
                }
                catch (Exception ex)
                {
                    ex.Data.ToString();
                }
            }
            return result;           
        }

        private static string GetCode(string authResponse)
        {
            var code = string.Empty;
            var urlParts = authResponse.Split('?');

            if (urlParts.Length > 1)
            {
                var queryParameters = urlParts[1].Split('&');
                if (queryParameters.Length > 0 && queryParameters[0].Contains(@"code"))
                    code = queryParameters[0].Substring(queryParameters[0].IndexOf(@"code") + @"code".Length + 1);
            }
            return WebUtility.UrlDecode(code);
        }

        private static bool IsCancelled(string response)
        {
            // Matches the cancel marker anywhere in the returned string, not only in the query
            // part.
            if (response.Contains("error_subcode=cancel"))
                return true;
            return false;
        }

        private string GetTokenRequestString(string login_hint, Uri redirect_uri)
        {
            // Each sign-in gets a new verifier and challenge pair; the verifier stays in _pkce
            // until GetTokenResponse sends it.
            _pkce = new Pkce();

            var request = _identityProvider.AuthorizationEndpoint + "?";

            request += "client_id=" + _identityProvider.ClientId;
            request += "&response_type=code";
            request += "&scope=" + _identityProvider.Scope;
            request += "&code_challenge=" + _pkce.CodeChallenge;
            request += "&code_challenge_method=" + _pkce.CodeChallengeMethod;
            request += "&prompt=login";
            request += "&redirect_uri=" + _redirectUri;
            // The parameter name for the resource comes from the provider, so each provider can
            // use its own key.
            request += "&" + _identityProvider.ResourceName + "=" + _identityProvider.Resource;

            // The hint is appended only when it is non-empty.
            if (!string.IsNullOrEmpty(login_hint)) request += "&login_hint=" + login_hint;

            return request;
        }

        public async Task<string> GetUserPinCodeAsync(string message)
        {
            return await OfflinePinCodeDialog.ShowAsync(_app, message);
        }
    }

    public class Pkce
    {

        public Pkce() : this(32) { }
        public Pkce(int length)
        {
            // Create random code verifier
            byte[] _code_verifier_bytes;

            // Thirty-two random bytes always encode to a 43-character verifier: 44 Base64
            // characters with the single '=' removed.
            CryptographicBuffer.CopyToByteArray(
                CryptographicBuffer.GenerateRandom((uint)32),
                out _code_verifier_bytes);

            var code_verifier = Base64Url.Encode(_code_verifier_bytes);

            // Create code_challenge
            var code_challenge_bytes = Hash.Sha256(System.Text.Encoding.ASCII.GetBytes(code_verifier));

            this.CodeVerifier = code_verifier;
            this.CodeChallenge = Base64Url.Encode(code_challenge_bytes);
            this.CodeChallengeMethod = "S256";
        }

        public string CodeVerifier { get; private set; }
        public string CodeChallenge { get; private set; }
        public string CodeChallengeMethod { get; private set; }
    }


    public static class Base64Url
    {

        public static string Encode(byte[] value)
        {
            // Splitting at the first '=' drops the padding; for example, 32 bytes give 44
            // characters ending in one '=', which leaves 43.
            return Convert.ToBase64String(value)
                .Split('=')[0] // Remove any trailing '='s
                .Replace('+', '-') // 62nd char of encoding
                .Replace('/', '_'); // 63rd char of encoding
        }

        public static byte[] Decode(string value)
        {
            // Work with a mutable value
            var result = value;

            // Convert Base64URL to Base64
            result = result.Replace('-', '+'); // 62nd char of encoding
            result = result.Replace('_', '/'); // 63rd char of encoding

            //Pad with trailing '='s
            switch (result.Length % 4) // Pad for Base64 decoder
            {
                case 0:
                    break;
                case 2:
                    result += "==";
                    break;
                case 3:
                    result += "=";
                    break;
                default:
                    throw new ArgumentException("value");
            }

            // Decode
            return Convert.FromBase64String(result);
        }
    }

    public static class Hash
    {
        public static byte[] Sha256(byte[] value)
        {
            // Creates and disposes a SHA256 instance on every call; the digest is always 32 bytes.
            using (var alg = System.Security.Cryptography.SHA256.Create())
            {
                return alg.ComputeHash(value);
            }
        }
    }
}
