/*
 * Signs the user in through MSAL and queries Microsoft Graph for another user's presence by email
 * address. ClientId, and optionally the iOS keychain group, are static settings.
 * GetPublicClientApp reads these settings and builds a new client application each time it is
 * called. Authenticate acquires a token either silently or interactively. GetPresenceAsync first
 * resolves the email to a Graph user id through GetUserIdByEmail and then reads that user's
 * availability. Failures are logged and come back as null results or silent returns rather than
 * exceptions.
 */
using WelriVio.Framework.App;
using WelriVio.Utility;
using Microsoft.Identity.Client;
using Microsoft.Graph;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Serialization;
using Weltador.Cloud.Client;
using System.IO;
namespace WelriVio.Framework.MSTeams
{
    using WelriVio.Framework;
    using Logger = WelriVio.Utility.Logger;
    using static WelriVio.Framework.MSTeams.MSAccessTokenProvider;

    public static class MSAccessTokenProvider
    {
        public static String ClientId { get; set; }

        /// <summary>
        /// All four permissions are held in one space-separated string, which is the single array
        /// element passed to every token request.
        /// </summary>
        static string[] _scopes = new String[] { "Presence.Read User.ReadBasic.All Presence.Read.All User.read" };

        public static string[] GetScopes
        {
            get
            {
                return _scopes;
            }
        }

        /// <summary>
        /// Stays null until SetiOSKeychainSecurityGroup is called; while it is null or empty,
        /// GetPublicClientApp builds the client without a keychain group.
        /// </summary>
        static string _iOSKeychainSecurityGroup = null;

        public static string GetiOSKeychainSecurityGroup
        {
            get
            {
                return _iOSKeychainSecurityGroup;
            }
        }

        public static string SetiOSKeychainSecurityGroup(string iOSKeychainSecurityGroup)
        {
            // Returns the value just stored, so a caller can assign and use it in one expression.
            return _iOSKeychainSecurityGroup = iOSKeychainSecurityGroup;
        }

        private static string GetUri()
        {
            //Fetch schemas which are registered dynamically to application from device
            string schema = " ";
            if (Resolver.TryResolve<ITouchApp>(out var app) && !string.IsNullOrEmpty(app.RedirectUri))
            {
                schema = app.RedirectUri;
                schema = schema.Substring(0, schema.IndexOf(":"));
            }
            return "msauth://" + schema;
        }

        public static IPublicClientApplication GetPublicClientApp()
        {
            try
            {
                // Android uses the broker and sets no redirect URI; other platforms get the msauth
                // redirect from GetUri, plus the keychain group when one is set.
                if (DeviceInfo.OperatingSystem == WelriVio.Utility.OperatingSystem.Android)
                {
                    return PublicClientApplicationBuilder.Create(ClientId).WithBroker(true).Build();
                }
                else if (!string.IsNullOrEmpty(GetiOSKeychainSecurityGroup))
                {
                    return PublicClientApplicationBuilder.Create(ClientId)
                          .WithIosKeychainSecurityGroup(GetiOSKeychainSecurityGroup)
                          .WithRedirectUri(GetUri()).Build();
                }
                else
                {
                    return PublicClientApplicationBuilder.Create(ClientId)
                          .WithRedirectUri(GetUri()).Build();
                }
            }
            catch (Exception ex)
            {
                // Any build failure, including one thrown inside GetUri, is logged and reported as
                // null, which each caller checks before use.
                Logger.Current.Error(ex.Message);
                return null;
            }
        }
        public static async Task Authenticate(object authActivity = null)
        {

            var app = GetPublicClientApp();
            if (app != null)
            {
                // Only the first cached account is used, for both the silent attempt and the
                // interactive attempt.
                var accounts = await app.GetAccountsAsync();
                try
                {
                    await app.AcquireTokenSilent(GetScopes, accounts.FirstOrDefault()).ExecuteAsync();
                }
                catch (MsalUiRequiredException)
                {
                    // The silent attempt signalled that user interaction is required, so the
                    // interactive flow runs next.
                    try
                    {
                        var result = app.AcquireTokenInteractive(GetScopes).WithAccount(accounts.FirstOrDefault());
                        // When a parent activity or window is given, login is forced and shown in
                        // an embedded web view hosted by it; without one, the interactive defaults
                        // apply.
                        if (authActivity != null)
                        {
                            result = result.WithPrompt(Microsoft.Identity.Client.Prompt.ForceLogin).WithUseEmbeddedWebView(true).WithParentActivityOrWindow(authActivity);
                        }
                        await result.ExecuteAsync();
                    }
                    catch (MsalException e)
                    {
                        Logger.Current.Error(e.Message);
                    }
                }
                catch (Exception ex)
                {
                    // Errors other than the UI-required signal are only logged; the method never
                    // throws, so callers cannot tell success from failure.
                    Logger.Current.Error(ex.Message);
                }
            }
        }

        public static async Task LogOut()
        {
            try
            {
                // Each GetPublicClientApp call builds a new instance; this check catches a failed
                // build, and the calls below build it again.
                if (GetPublicClientApp() != null)
                {
                    var accounts = await GetPublicClientApp().GetAccountsAsync();
                    // Only the first account is removed; with no accounts, nothing happens.
                    if (accounts.Any())
                    {
                        try
                        {
                            await GetPublicClientApp().RemoveAsync(accounts.FirstOrDefault());
                        }
                        catch (Exception ex)
                        {
                            Logger.Current.Error(ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Current.Error(ex.Message);
            }
        }

        public static async Task<string> GetUserIdByEmail(string email)
        {
            string userId = null;
            try
            {
                if (GetPublicClientApp() != null)
                {
                    var accounts = await GetPublicClientApp().GetAccountsAsync();

                    // The delegate runs for each request: it fetches a token silently for the
                    // first cached account and attaches it as a Bearer header. A failure there
                    // surfaces from SendAsync into the catch below.
                    GraphServiceClient client = new GraphServiceClient(new DelegateAuthenticationProvider(async (request) =>
                    {
                        var authResult = await GetPublicClientApp().AcquireTokenSilent(GetScopes, accounts.FirstOrDefault()).ExecuteAsync();
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authResult.AccessToken);
                    }));

                    HttpRequestMessage graphRequest = client.Users.Request().Filter($"mail eq '{email?.Replace("'", "''")}'").GetHttpRequestMessage();

                    HttpResponseMessage graphResponse = await client.HttpProvider.SendAsync(graphRequest);

                    JObject jsonBody = (JObject)JsonConvert.DeserializeObject(await graphResponse.Content.ReadAsStringAsync());

                    // Graph returns matches in a value array; only the id of the first match is
                    // taken, and an empty array leaves userId null.
                    if (jsonBody != null && jsonBody.ContainsKey("value"))
                    {
                        JArray presence = (JArray)jsonBody.SelectToken("value");

                        if (presence != null && presence.Count > 0)
                        {
                            JObject userProperties = (JObject)presence[0];

                            if (userProperties != null && userProperties.ContainsKey("id"))
                            {
                                userId = userProperties.GetValue("id").ToString();
                            }
                        }
                    }
                }
                return userId;
            }
            catch (Exception ex)
            {
                Logger.Current.Error(ex.Message);
                return userId;

            }
        }

        public static async Task<string> GetPresenceAsync(string email)
        {
            string presenceActivity = null;
            // Resolved before the try block because GetUserIdByEmail handles its own errors and
            // yields null when no user matches.
            string userId = await GetUserIdByEmail(email);
            try
            {
                if (GetPublicClientApp() != null)
                {
                    var accounts = await GetPublicClientApp().GetAccountsAsync();

                    GraphServiceClient client = new GraphServiceClient(new DelegateAuthenticationProvider(async (request) =>
                    {
                        var authResult = await GetPublicClientApp().AcquireTokenSilent(GetScopes, accounts.FirstOrDefault()).ExecuteAsync();
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authResult.AccessToken);
                    }));

                    // Requests the presence resource of the resolved user id.
                    HttpRequestMessage graphRequest = client.Users[userId].Presence.Request().GetHttpRequestMessage();

                    HttpResponseMessage graphResponse = await client.HttpProvider.SendAsync(graphRequest);

                    JObject jsonBody = (JObject)JsonConvert.DeserializeObject(await graphResponse.Content.ReadAsStringAsync());

                    // Only the availability field is returned and other presence data is ignored;
                    // if the field is missing, the result stays null.
                    if (jsonBody != null && jsonBody.ContainsKey("availability"))
                    {
                        presenceActivity = jsonBody.GetValue("availability").ToString();
                    }
                }
                return presenceActivity;
            }
            catch (Exception ex)
            {
                // As in GetUserIdByEmail, errors are logged and the possibly null result is
                // returned.
                Logger.Current.Error(ex.Message);
                return presenceActivity;

            }
        }
    }
}
