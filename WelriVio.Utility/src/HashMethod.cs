/*
 * Selects the hash algorithm passed to CreateHash; Default holds value 0.
 */
namespace WelriVio.Utility
{
    public enum HashMethod
    {
        Default,
        HmacSha1,
        HmacSha256,
        HmacSha512,
        Sha1
    }
}
