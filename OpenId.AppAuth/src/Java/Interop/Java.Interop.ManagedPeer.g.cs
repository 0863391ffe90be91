#pragma warning disable 109


namespace Java.Interop {

	internal class __TypeRegistrations {

		public static void RegisterPackages ()
		{
			global::Java.Interop.TypeManager.RegisterPackages (new string[] {
				"net/openid/appauth",
				"net/openid/appauth/browser",
				"net/openid/appauth/connectivity",
			}, new global::System.Converter <string, global::System.Type > [] {
				new global::System.Converter <string, global::System.Type > (lookup_net_openid_appauth_package),
				new global::System.Converter <string, global::System.Type > (lookup_net_openid_appauth_browser_package),
				new global::System.Converter <string, global::System.Type > (lookup_net_openid_appauth_connectivity_package),
			});
		}

		static global::System.Type Lookup (string[] mappings, string javaType)
		{
			var typeName = global::Java.Interop.TypeManager.LookupTypeMapping (mappings, javaType);
			if (typeName == null) {
				return null;
			}
			return global::System.Type.GetType (typeName);
		}

		static global::System.Type lookup_net_openid_appauth_package (string klass)
		{
			if (package_net_openid_appauth_mappings == null) {
				package_net_openid_appauth_mappings = new string[] {
				"net/openid/appauth/AppAuthConfiguration:OpenId.AppAuth.AppAuthConfiguration",
				"net/openid/appauth/AppAuthConfiguration$Builder:OpenId.AppAuth.AppAuthConfiguration/Builder",
				"net/openid/appauth/AuthorizationException:OpenId.AppAuth.AuthorizationException",
				"net/openid/appauth/AuthorizationException$AuthorizationRequestErrors:OpenId.AppAuth.AuthorizationException/AuthorizationRequestErrors",
				"net/openid/appauth/AuthorizationException$GeneralErrors:OpenId.AppAuth.AuthorizationException/GeneralErrors",
				"net/openid/appauth/AuthorizationException$RegistrationRequestErrors:OpenId.AppAuth.AuthorizationException/RegistrationRequestErrors",
				"net/openid/appauth/AuthorizationException$TokenRequestErrors:OpenId.AppAuth.AuthorizationException/TokenRequestErrors",
				"net/openid/appauth/AuthorizationManagementActivity:OpenId.AppAuth.AuthorizationManagementActivity",
				"net/openid/appauth/AuthorizationRequest:OpenId.AppAuth.AuthorizationRequest",
				"net/openid/appauth/AuthorizationRequest$Builder:OpenId.AppAuth.AuthorizationRequest/Builder",
				"net/openid/appauth/AuthorizationRequest$Display:OpenId.AppAuth.AuthorizationRequest/Displays",
				"net/openid/appauth/AuthorizationRequest$Prompt:OpenId.AppAuth.AuthorizationRequest/Prompts",
				"net/openid/appauth/AuthorizationRequest$ResponseMode:OpenId.AppAuth.AuthorizationRequest/ResponseModes",
				"net/openid/appauth/AuthorizationRequest$Scope:OpenId.AppAuth.AuthorizationRequest/Scopes",
				"net/openid/appauth/AuthorizationResponse:OpenId.AppAuth.AuthorizationResponse",
				"net/openid/appauth/AuthorizationResponse$Builder:OpenId.AppAuth.AuthorizationResponse/Builder",
				"net/openid/appauth/AuthorizationService:OpenId.AppAuth.AuthorizationService",
				"net/openid/appauth/AuthorizationServiceConfiguration:OpenId.AppAuth.AuthorizationServiceConfiguration",
				"net/openid/appauth/AuthorizationServiceDiscovery:OpenId.AppAuth.AuthorizationServiceDiscovery",
				"net/openid/appauth/AuthorizationServiceDiscovery$MissingArgumentException:OpenId.AppAuth.AuthorizationServiceDiscovery/MissingArgumentException",
				"net/openid/appauth/AuthState:OpenId.AppAuth.AuthState",
				"net/openid/appauth/BuildConfig:OpenId.AppAuth.BuildConfig",
				"net/openid/appauth/ClientAuthentication$UnsupportedAuthenticationMethod:OpenId.AppAuth.ClientAuthenticationUnsupportedAuthenticationMethod",
				"net/openid/appauth/ClientSecretBasic:OpenId.AppAuth.ClientSecretBasic",
				"net/openid/appauth/ClientSecretPost:OpenId.AppAuth.ClientSecretPost",
				"net/openid/appauth/CodeVerifierUtil:OpenId.AppAuth.CodeVerifierUtil",
				"net/openid/appauth/GrantTypeValues:OpenId.AppAuth.GrantTypeValues",
				"net/openid/appauth/NoClientAuthentication:OpenId.AppAuth.NoClientAuthentication",
				"net/openid/appauth/Preconditions:OpenId.AppAuth.Preconditions",
				"net/openid/appauth/RedirectUriReceiverActivity:OpenId.AppAuth.RedirectUriReceiverActivity",
				"net/openid/appauth/RegistrationRequest:OpenId.AppAuth.RegistrationRequest",
				"net/openid/appauth/RegistrationRequest$Builder:OpenId.AppAuth.RegistrationRequest/Builder",
				"net/openid/appauth/RegistrationResponse:OpenId.AppAuth.RegistrationResponse",
				"net/openid/appauth/RegistrationResponse$Builder:OpenId.AppAuth.RegistrationResponse/Builder",
				"net/openid/appauth/RegistrationResponse$MissingArgumentException:OpenId.AppAuth.RegistrationResponse/MissingArgumentException",
				"net/openid/appauth/ResponseTypeValues:OpenId.AppAuth.ResponseTypeValues",
				"net/openid/appauth/TokenRequest:OpenId.AppAuth.TokenRequest",
				"net/openid/appauth/TokenRequest$Builder:OpenId.AppAuth.TokenRequest/Builder",
				"net/openid/appauth/TokenResponse:OpenId.AppAuth.TokenResponse",
				"net/openid/appauth/TokenResponse$Builder:OpenId.AppAuth.TokenResponse/Builder",
				};
			}
			return Lookup (package_net_openid_appauth_mappings, klass);
		}

		static global::System.Type lookup_net_openid_appauth_browser_package (string klass)
		{
			if (package_net_openid_appauth_browser_mappings == null) {
				package_net_openid_appauth_browser_mappings = new string[] {
				"net/openid/appauth/browser/AnyBrowserMatcher:OpenId.AppAuth.Browser.AnyBrowserMatcher",
				"net/openid/appauth/browser/BrowserBlacklist:OpenId.AppAuth.Browser.BrowserBlacklist",
				"net/openid/appauth/browser/BrowserDescriptor:OpenId.AppAuth.Browser.BrowserDescriptor",
				"net/openid/appauth/browser/Browsers:OpenId.AppAuth.Browser.Browsers",
				"net/openid/appauth/browser/Browsers$Chrome:OpenId.AppAuth.Browser.Browsers/Chrome",
				"net/openid/appauth/browser/Browsers$Firefox:OpenId.AppAuth.Browser.Browsers/Firefox",
				"net/openid/appauth/browser/Browsers$SBrowser:OpenId.AppAuth.Browser.Browsers/SBrowser",
				"net/openid/appauth/browser/BrowserSelector:OpenId.AppAuth.Browser.BrowserSelector",
				"net/openid/appauth/browser/BrowserWhitelist:OpenId.AppAuth.Browser.BrowserWhitelist",
				"net/openid/appauth/browser/CustomTabManager:OpenId.AppAuth.Browser.CustomTabManager",
				"net/openid/appauth/browser/DelimitedVersion:OpenId.AppAuth.Browser.DelimitedVersion",
				"net/openid/appauth/browser/ExactBrowserMatcher:OpenId.AppAuth.Browser.ExactBrowserMatcher",
				"net/openid/appauth/browser/VersionedBrowserMatcher:OpenId.AppAuth.Browser.VersionedBrowserMatcher",
				"net/openid/appauth/browser/VersionRange:OpenId.AppAuth.Browser.VersionRange",
				};
			}
			return Lookup (package_net_openid_appauth_browser_mappings, klass);
		}

		static global::System.Type lookup_net_openid_appauth_connectivity_package (string klass)
		{
			if (package_net_openid_appauth_connectivity_mappings == null) {
				package_net_openid_appauth_connectivity_mappings = new string[] {
				"net/openid/appauth/connectivity/DefaultConnectionBuilder:OpenId.AppAuth.Connectivity.DefaultConnectionBuilder",
				};
			}
			return Lookup (package_net_openid_appauth_connectivity_mappings, klass);
		}

		static string[] package_net_openid_appauth_mappings;
		static string[] package_net_openid_appauth_browser_mappings;
		static string[] package_net_openid_appauth_connectivity_mappings;
	}
}
