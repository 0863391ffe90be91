// Stand-in for the identity provider a system signs in with when data.json has "openId": its discovery document, a plain authorization
// endpoint (code flow with PKCE) for the data file's users and a token endpoint; the access tokens it issues open sessions of the server.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace WeltadorServerStub
{
    public sealed class OpenIdProvider
    {
        private readonly DataStore _store;
        private readonly Dictionary<string, string> _sessions;
        private readonly Dictionary<string, (string User, string Challenge, string RedirectUri)> _codes = new Dictionary<string, (string, string, string)>();
        private readonly Dictionary<string, string> _refreshTokens = new Dictionary<string, string>();

        /// <param name="sessions">The server's open sessions (id to user): an access token is one.</param>
        public OpenIdProvider(DataStore store, Dictionary<string, string> sessions)
        {
            _store = store;
            _sessions = sessions;
        }

        /// <summary>
        /// What the client reads as the identity provider's information: the endpoints under this server's address, and whether the
        /// device keeps an offline PIN; null when the data signs in with the basic login only.
        /// </summary>
        public JsonObject Discovery(string address)
        {
            if (_store.OpenId == null)
                return null;
            return new JsonObject
            {
                ["authorization_endpoint"] = address + "openid/auth",
                ["token_endpoint"] = address + "openid/token",
                ["end_session_endpoint"] = address + "openid/logout",
                ["pin_authentication"] = (bool?)_store.OpenId["pinAuthentication"] ?? false,
            };
        }

        /// <summary>
        /// The sign-in page: it has no password form, it signs in the data's user named by login_hint and sends the browser back to the
        /// app's redirect URI with a code (an unknown or missing user with access_denied).
        /// </summary>
        public string Authorize(NameValueCollection query)
        {
            var redirect = query["redirect_uri"] ?? throw new StubError(400, "X-WELTADORCloud-ResourceError", "invalid_request", "No redirect_uri");
            var back = redirect + (redirect.Contains('?') ? "&" : "?") + "state=" + Uri.EscapeDataString(query["state"] ?? string.Empty);
            var user = _store.Users.FirstOrDefault(x => string.Equals(x, query["login_hint"], StringComparison.OrdinalIgnoreCase));
            if (user == null)
                return back + "&error=access_denied&error_description=" + Uri.EscapeDataString("Unknown user " + query["login_hint"]);
            var code = Guid.NewGuid().ToString("N");
            lock (_codes)
                _codes[code] = (user, query["code_challenge"], redirect);
            return back + "&code=" + code;
        }

        /// <summary>
        /// The token endpoint: an authorization code (checked against its PKCE challenge and redirect URI) or a refresh token gives a new
        /// access token, which opens a session, with an id token and a refresh token; anything else is an OAuth error (400).
        /// </summary>
        public JsonObject Token(NameValueCollection form)
        {
            string user = null;
            lock (_codes)
            {
                if (form["grant_type"] == "authorization_code" && _codes.Remove(form["code"] ?? string.Empty, out var issued)
                    && issued.RedirectUri == form["redirect_uri"] && (issued.Challenge == null || issued.Challenge == Challenge(form["code_verifier"])))
                    user = issued.User;
                else if (form["grant_type"] == "refresh_token")
                    _refreshTokens.TryGetValue(form["refresh_token"] ?? string.Empty, out user);
                if (user == null)
                    return null;
                var refreshToken = Guid.NewGuid().ToString("N");
                _refreshTokens[refreshToken] = user;
                var accessToken = Guid.NewGuid().ToString("N");
                lock (_sessions)
                    _sessions[accessToken] = user;
                return new JsonObject
                {
                    ["access_token"] = accessToken,
                    ["token_type"] = "Bearer",
                    ["id_token"] = Guid.NewGuid().ToString("N"),
                    ["refresh_token"] = refreshToken,
                };
            }
        }

        /// <summary>Ends the sign-in of the refresh token.</summary>
        public void Logout(NameValueCollection form)
        {
            lock (_codes)
                _refreshTokens.Remove(form["refresh_token"] ?? string.Empty);
        }

        private static string Challenge(string verifier) => verifier == null ? null
            : Convert.ToBase64String(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
