using System.Threading.Tasks;

namespace WelriVio.Framework.Reporting
{
    /// <summary>
    /// Sends a signed document to the server; completes without error even when nothing was saved.
    /// </summary>
    public interface IDocumentSigningService
    {
        Task ReturnSignedDocument(string luName, string keyRef, string signedUser, byte[] documentBinary, byte[] signatureBinary);
    }
}
