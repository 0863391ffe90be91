using System.Threading.Tasks;

namespace WelriVio.Utility
{
    public interface IOpenIdAuthenticator
    {
        /// <summary>
        /// loginHint defaults to an empty string, so it is never null unless a caller passes null.
        /// </summary>
        Task<TokenResponseInfo> AuthenticateAndGetAccessToken(IdentityProvider identityProvider, string loginHint = "");
        Task<TokenResponseInfo> GetDirectAccessToken(IdentityProvider identityProvider, string username, string password);
        /// <summary>
        /// Asks the user for the PIN that protects the offline database, showing message.
        /// </summary>
        Task<string> GetUserPinCodeAsync(string message);
    }
}
