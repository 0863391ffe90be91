// Stand-in for the OpenId AppAuth binding (the parts OpenId.AppAuth's generated glue does not hold): requests are built and sent for real over HTTP; the
// browser step is a plain GET of the authorization request whose redirect back to the app is handed to the completed intent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace OpenId.AppAuth
{
	public class AuthorizationServiceConfiguration : Java.Lang.Object
	{
		public AuthorizationServiceConfiguration(Android.Net.Uri authorizationEndpoint, Android.Net.Uri tokenEndpoint, Android.Net.Uri registrationEndpoint)
		{
			AuthorizationEndpoint = authorizationEndpoint;
			TokenEndpoint = tokenEndpoint;
			RegistrationEndpoint = registrationEndpoint;
		}

		public Android.Net.Uri AuthorizationEndpoint { get; }
		public Android.Net.Uri TokenEndpoint { get; }
		public Android.Net.Uri RegistrationEndpoint { get; }
	}

	public class AuthorizationRequest : Java.Lang.Object
	{
		internal AuthorizationRequest() { }

		public AuthorizationServiceConfiguration Configuration { get; internal set; }
		public string ClientId { get; internal set; }
		public string ResponseType { get; internal set; }
		public Android.Net.Uri RedirectUri { get; internal set; }
		public string Scope { get; internal set; }
		public string State { get; internal set; }
		public string CodeVerifier { get; internal set; }
		public string Prompt { get; set; }
		public string LoginHint { get; set; }
		public IDictionary<string, string> AdditionalParameters { get; internal set; } = new Dictionary<string, string>();

		/// <summary>The authorization endpoint with the request's query (PKCE S256 challenge included).</summary>
		public Android.Net.Uri ToUri()
		{
			var b = Configuration.AuthorizationEndpoint.BuildUpon()
				.AppendQueryParameter("client_id", ClientId)
				.AppendQueryParameter("response_type", ResponseType)
				.AppendQueryParameter("redirect_uri", RedirectUri?.ToString())
				.AppendQueryParameter("state", State);
			if (Scope != null) b.AppendQueryParameter("scope", Scope);
			if (Prompt != null) b.AppendQueryParameter("prompt", Prompt);
			if (LoginHint != null) b.AppendQueryParameter("login_hint", LoginHint);
			if (CodeVerifier != null)
				b.AppendQueryParameter("code_challenge", CodeVerifierUtil.DeriveCodeVerifierChallenge(CodeVerifier)).AppendQueryParameter("code_challenge_method", "S256");
			foreach (var p in AdditionalParameters)
				if (p.Key != null)
					b.AppendQueryParameter(p.Key, p.Value);
			return b.Build();
		}

		/// <summary>
		/// Only scope and additional parameters have setters on this builder; the library's builder
		/// also has setters such as SetState, SetCodeVerifier, SetPrompt and SetLoginHint, while
		/// here state and verifier are always random and prompt and login hint are set on the built
		/// request.
		/// </summary>
		public class Builder : Java.Lang.Object
		{
			private readonly AuthorizationRequest _r = new AuthorizationRequest();

			public Builder(AuthorizationServiceConfiguration configuration, string clientId, string responseType, Android.Net.Uri redirectUri)
			{
				_r.Configuration = configuration;
				_r.ClientId = clientId;
				_r.ResponseType = responseType;
				_r.RedirectUri = redirectUri;
				_r.State = CodeVerifierUtil.GenerateRandomCodeVerifier();
				_r.CodeVerifier = CodeVerifierUtil.GenerateRandomCodeVerifier();
			}

			public Builder SetScope(string scope) { _r.Scope = scope; return this; }
			public Builder SetAdditionalParameters(IDictionary<string, string> additionalParameters) { _r.AdditionalParameters = new Dictionary<string, string>(additionalParameters); return this; }
			public AuthorizationRequest Build() => _r;
		}
	}

	public static class CodeVerifierUtil
	{
		public static string GenerateRandomCodeVerifier()
		{
			var bytes = new byte[64];
			System.Security.Cryptography.RandomNumberGenerator.Fill(bytes);
			return Base64Url(bytes);
		}

		public static string DeriveCodeVerifierChallenge(string codeVerifier) =>
			Base64Url(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.ASCII.GetBytes(codeVerifier)));

		private static string Base64Url(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
	}

	public class AuthorizationResponse : Java.Lang.Object
	{
		public AuthorizationRequest Request { get; set; }
		public string AuthorizationCode { get; set; }
		public string State { get; set; }

		/// <summary>The code of the provider's redirect to the app, with the request it answers; null when the redirect carries none.</summary>
		public static AuthorizationResponse FromIntent(Intent dataIntent)
		{
			var redirect = AuthorizationService.Redirect(dataIntent);
			var code = redirect?.GetQueryParameter("code");
			if (code == null)
				return null;
			var state = redirect.GetQueryParameter("state");
			lock (AuthorizationService.Pending)
				return new AuthorizationResponse { Request = AuthorizationService.Pending.GetValueOrDefault(state ?? ""), AuthorizationCode = code, State = state };
		}

		public TokenRequest CreateTokenExchangeRequest() => new TokenRequest
		{
			Configuration = Request?.Configuration,
			ClientId = Request?.ClientId,
			GrantType = "authorization_code",
			AuthorizationCode = AuthorizationCode,
			RedirectUri = Request?.RedirectUri,
			CodeVerifier = Request?.CodeVerifier,
		};
	}

	public class TokenRequest : Java.Lang.Object
	{
		public AuthorizationServiceConfiguration Configuration { get; internal set; }
		public string ClientId { get; internal set; }
		public string GrantType { get; internal set; }
		public string AuthorizationCode { get; internal set; }
		public Android.Net.Uri RedirectUri { get; internal set; }
		public string CodeVerifier { get; internal set; }
	}

	public class TokenResponse : Java.Lang.Object
	{
		public string AccessToken { get; set; }
		public string IdToken { get; set; }
		public string RefreshToken { get; set; }
	}

	public class AuthorizationException : Java.Lang.Exception
	{
		public AuthorizationException(int type, int code, string error, string errorDescription) : base(errorDescription ?? error)
		{
			Type = type;
			Code = code;
			Error = error;
			ErrorDescription = errorDescription;
		}

		public int Type { get; }
		public int Code { get; }
		public string Error { get; }
		public string ErrorDescription { get; }

		/// <summary>The error of the provider's redirect to the app (an authorization error), or null.</summary>
		public static AuthorizationException FromIntent(Intent data)
		{
			var redirect = AuthorizationService.Redirect(data);
			var error = redirect?.GetQueryParameter("error");
			// Every redirect error gets type 1 and code 0 here; the library gives each OAuth error
			// name its own code.
			return error == null ? null : new AuthorizationException(1, 0, error, redirect.GetQueryParameter("error_description"));
		}

		public override string ToString() => "AuthorizationException " + Type + "/" + Code + ": " + Message;
	}

	public class AuthState : Java.Lang.Object
	{
		public string AccessToken { get; private set; }
		public string IdToken { get; private set; }
		public string RefreshToken { get; private set; }
		public AuthorizationResponse LastAuthorizationResponse { get; private set; }
		public AuthorizationException AuthorizationException { get; private set; }

		public void Update(AuthorizationResponse response, AuthorizationException ex)
		{
			AuthorizationException = ex;
			if (response != null)
				LastAuthorizationResponse = response;
		}

		public void Update(TokenResponse response, AuthorizationException ex)
		{
			AuthorizationException = ex;
			if (response == null)
				return;
			AccessToken = response.AccessToken;
			IdToken = response.IdToken;
			RefreshToken = response.RefreshToken ?? RefreshToken;
		}
	}

	/// <summary>
	/// The browser step: the authorization request is fetched, and the provider's redirect back to the app (its Location) goes to the
	/// completed intent; the token request is posted to the token endpoint. Answers come back on the UI loop.
	/// </summary>
	public class AuthorizationService : Java.Lang.Object
	{
		private const string RedirectExtra = "AuthorizationRedirect";
		private static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

		/// <summary>The requests sent, by state, for the responses that come back.</summary>
		internal static readonly Dictionary<string, AuthorizationRequest> Pending = new Dictionary<string, AuthorizationRequest>();

		private readonly Context _context;

		public AuthorizationService(Context context) { _context = context; }

		public CustomTabsIntent.Builder CreateCustomTabsIntentBuilder() => new CustomTabsIntent.Builder();

		internal static Android.Net.Uri Redirect(Intent intent)
		{
			var redirect = intent?.GetStringExtra(RedirectExtra);
			return redirect == null ? null : Android.Net.Uri.Parse(redirect);
		}

		/// <summary>
		/// No browser is shown and the Custom Tabs intent is not used; the canceled intent is never
		/// sent, unlike the library, which sends it when the user closes the tab.
		/// </summary>
		public void PerformAuthorizationRequest(AuthorizationRequest request, PendingIntent completedIntent, PendingIntent canceledIntent, CustomTabsIntent customTabsIntent)
		{
			lock (Pending)
				Pending[request.State] = request;
			var back = request.RedirectUri.ToString();
			Task.Run(async () =>
			{
				string redirect;
				try
				{
					using (var answer = await Http.GetAsync(request.ToUri().ToString()))
					{
						redirect = answer.Headers.Location?.OriginalString;
						if (redirect == null || !redirect.StartsWith(back, StringComparison.Ordinal))
							redirect = back + "?error=server_error&error_description=" + Uri.EscapeDataString("HTTP " + (int)answer.StatusCode + " from the authorization endpoint");
					}
				}
				catch (HttpRequestException e)
				{
					redirect = back + "?error=network_error&error_description=" + Uri.EscapeDataString(e.Message);
				}
				global::Android.StandIn.Device.Loop.Post(() =>
				{
					completedIntent.Intent.PutExtra(RedirectExtra, redirect);
					completedIntent.Send();
				}, TimeSpan.Zero);
			});
		}

		/// <summary>Exchanges the code at the token endpoint (form post with the PKCE verifier).</summary>
		public void PerformTokenRequest(TokenRequest request, Action<TokenResponse, AuthorizationException> callback)
		{
			var form = new Dictionary<string, string>
			{
				["grant_type"] = request.GrantType,
				["code"] = request.AuthorizationCode,
				["redirect_uri"] = request.RedirectUri?.ToString(),
				["client_id"] = request.ClientId,
				["code_verifier"] = request.CodeVerifier,
			};
			Task.Run(async () =>
			{
				TokenResponse response = null;
				AuthorizationException error = null;
				try
				{
					using (var answer = await Http.PostAsync(request.Configuration.TokenEndpoint.ToString(), new FormUrlEncodedContent(form.Where(p => p.Value != null))))
					{
						var json = JsonDocument.Parse(await answer.Content.ReadAsStringAsync()).RootElement;
						string Text(string name) => json.TryGetProperty(name, out var value) ? value.GetString() : null;
						if (answer.IsSuccessStatusCode)
							response = new TokenResponse { AccessToken = Text("access_token"), IdToken = Text("id_token"), RefreshToken = Text("refresh_token") };
						else
							error = new AuthorizationException(2, 0, Text("error"), Text("error_description"));
					}
				}
				catch (Exception e) when (e is HttpRequestException || e is JsonException)
				{
					error = new AuthorizationException(0, 3, "network_error", e.Message);
				}
				global::Android.StandIn.Device.Loop.Post(() => callback(response, error), TimeSpan.Zero);
			});
		}
	}

	public class CustomTabsIntent : Java.Lang.Object
	{
		public int ToolbarColor { get; private set; }

		public class Builder : Java.Lang.Object
		{
			private readonly CustomTabsIntent _i = new CustomTabsIntent();
			public Builder SetToolbarColor(int color) { _i.ToolbarColor = color; return this; }
			public CustomTabsIntent Build() => _i;
		}
	}
}

namespace OpenId.AppAuth.Browser
{
	public interface IBrowserMatcher : IJavaObject
	{
		bool Matches(BrowserDescriptor descriptor);
	}

	/// <summary>
	/// Empty in this stub; the library's descriptor carries the package name, signature hashes,
	/// version and whether a custom tab is used.
	/// </summary>
	public class BrowserDescriptor : Java.Lang.Object
	{
	}
}
