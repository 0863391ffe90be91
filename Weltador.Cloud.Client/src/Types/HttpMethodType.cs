/*
 * HTTP verbs a call can use, with NotSet for none.
 */
namespace Weltador.Cloud.Client.Types
{
    public enum HttpMethodType
    {
        NotSet,
        Get,
        Post,
        Put,
        Delete,
        Patch
    }
}
