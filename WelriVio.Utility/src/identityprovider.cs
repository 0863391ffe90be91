using System;
using System.IO;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace WelriVio.Utility
{
    /// <summary>
    /// Holds information about Identity Provider
    /// </summary>
    public class IdentityProvider
    {

        /// <summary>
        /// Stays null when no discovery text is given, and the endpoint properties then throw
        /// NullReferenceException.
        /// </summary>
        readonly DiscoveryDocument _discoveryDocument;

        /// <summary>
        /// Identify Provider Information
        /// </summary>
        public string Ipi { get; }

        /// <summary>
        /// ClientId, assigned at design time. Identifies client application to IdentityProvider
        /// </summary>
        public string ClientId { get; set; }

        public string Scope { get { return "openid"; } }

        public string Resource { get { return "resource"; } }


        public string ResourceName { get { return "resource"; } }

        /// <summary>
        /// Throws if the discovery document lacks a valid absolute authorization URL.
        /// </summary>
        public Uri AuthorizationEndpoint { get { return new Uri(_discoveryDocument.AuthorizationEndpoint); } }

        public string TokenEndpoint { get { return _discoveryDocument.TokenEndpoint; } }

        public string LogoutEndpoint { get { return _discoveryDocument.LogoutEndpoint; } }

        public string UserInfoEndpoint { get { return _discoveryDocument.UserInfoEndpoint; } }

        /// <summary>
        /// Returns whether the refresh token is expired and needs to be updated.
        /// </summary>
        public bool RefreshTokenExpired
        {
            get
            {
                // Only checks for a stored value; no expiry time is examined.
                return string.IsNullOrEmpty(RefreshToken);
            }
            // Expiring drops the refresh token (a refresh that failed); only a new one clears it.
            set
            {
                if (value)
                    RefreshToken = null;
            }
        }

        private bool? _pinAuthentication;

        /// <summary>
        /// Whether the device keeps an offline PIN: the provider's own setting (its information's pin_authentication) unless set here.
        /// </summary>
        public bool? PinAuthentication
        {
            get { return _pinAuthentication ?? _discoveryDocument?.PinAuthentication; }
            set { _pinAuthentication = value; }
        }

        public string SavedPinCode { get; set; }

        public string RefreshToken { get; set; }

        public string AccessToken { get; set; }

        public string IdToken { get; set; }

        /// <summary>
        /// Creates instance of IdentityProvider
        /// </summary>
        /// <param name="authenticateInfo">
        /// contents of authenticateInfo property, a JSON discovery document
        /// </param>
        public IdentityProvider(string authenticateInfo) 
        {
            // Empty input leaves Ipi and the discovery document null instead of throwing.
            if (!string.IsNullOrEmpty(authenticateInfo))
            {
                Ipi = authenticateInfo;

                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(authenticateInfo)))
                {
                    DataContractJsonSerializerSettings settings = new DataContractJsonSerializerSettings();
                    settings.UseSimpleDictionaryFormat = true;  // In order to use ordinary Dictionary type

                    var serializer = new DataContractJsonSerializer(typeof (DiscoveryDocument), settings);
                    // Malformed JSON throws from ReadObject, so construction fails.
                    _discoveryDocument = (DiscoveryDocument) serializer.ReadObject(stream);
                }
            }
        }

        public void UpdateAuthTokens(TokenResponseInfo authToken)
        {
            // A response missing any one of the three tokens clears all stored tokens, so a
            // partial response is never mixed with old ones.
            if (authToken == null || authToken.IsEmpty())
            {
                IdToken = null;
                AccessToken = null;
                RefreshToken = null;
            }
            else
            {
                IdToken = authToken.IdToken;
                AccessToken = authToken.AccessToken;
                RefreshToken = authToken.RefreshToken;
            }
        }

    }

    /// <summary>
    /// Holds information about IdentityProvider
    /// </summary>
    [DataContract]
    public class IdentityProviderInformation
    {
        /// <summary>
        /// Application Client ID
        /// </summary>
        [DataMember(Name = "client_id")]
        public string ClientId { get; set; }

        /// <summary>
        /// Information about IdentityProvider
        /// </summary>
        [DataMember(Name = "Discovery")]
        public DiscoveryDocument Discovery { get; set; }

        /// <summary>
        /// The resource identifier of the application
        /// </summary>
        [DataMember(Name = "resource_id")]
        public string Resource { get; set; }
    }

    [DataContract]
    public class DiscoveryDocument
    {
        /// <summary>
        /// URL of the OpenID Connect provider's authorization endpoint
        /// </summary>
        [DataMember(Name = "authorization_endpoint")]
        public string AuthorizationEndpoint { get; set; }
 
        /// <summary>
        /// URL of the OpenID Connect provider's token endpoint
        /// </summary>
        [DataMember(Name = "token_endpoint")]
        public string TokenEndpoint { get; set; }

        /// <summary>
        /// URL of the OpenID Connect provider's user information endpoint
        /// </summary>
        [DataMember(Name = "userinfo_endpoint")]
        public string UserInfoEndpoint { get; set; }

        /// <summary>
        /// URL of the OpenID Connect provider's end session endpoint
        /// </summary>
        [DataMember(Name = "end_session_endpoint")]
        public string LogoutEndpoint { get; set; }

        /// <summary>
        /// Whether the provider has devices keep an offline PIN
        /// </summary>
        [DataMember(Name = "pin_authentication")]
        public bool? PinAuthentication { get; set; }
    }

    [DataContract]
    public class TokenResponseInfo
    {
        /// <summary>
        /// Json Web Token
        /// </summary>
        [DataMember(Name = "id_token")]
        public string IdToken { get; set; }

        /// <summary>
        /// Access token for connected server
        /// </summary>
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Refresh token for connected server
        /// </summary>
        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }


        public bool IsEmpty()
        {
            // True when any one token is missing, not only when all are.
            return string.IsNullOrEmpty(AccessToken) || 
                string.IsNullOrEmpty(RefreshToken) ||
                string.IsNullOrEmpty(IdToken);
        }
    }

   

    public class RefreshTokenEventArgs : EventArgs
    {
    }

}
