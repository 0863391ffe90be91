using System.Threading.Tasks;

namespace WelriVio.Framework.Reporting
{
    /// <summary>
    /// Sends a signed document to the server; does nothing when offline or when no projection has the action, and throws when the save fails.
    /// </summary>
    public interface IDocumentSigningService
    {
        Task ReturnSignedDocument(string luName, string keyRef, string signedUser, byte[] documentBinary, byte[] signatureBinary);
    }
}
