using System.Threading.Tasks;
using WelriVio.Utility;

namespace Weltador.Cloud.Client.Comm
{
    /// <summary>
    /// Signs a context in with the server: basic tokens and session ids, or OpenID tokens from the
    /// identity provider.
    /// </summary>
    public interface ICloudAuthenticator
    {
        string GetAuthenticationToken(string systemId, string userName, string password, string certificationString);

        /// <summary>
        /// The value sent in the authorization header of the context's calls.
        /// </summary>
        string GetSessionID(ContextProvider context, string authenticationToken);

        /// <summary>
        /// The identity provider's discovery document, or null when the server names none.
        /// </summary>
        Task<string> GetKeyCloakInfo(string url);

        Task<TokenResponseInfo> RefreshAccessToken(IdentityProvider identityProvider);

        Task LogoutFromIDP(IdentityProvider identityProvider);
    }
}
