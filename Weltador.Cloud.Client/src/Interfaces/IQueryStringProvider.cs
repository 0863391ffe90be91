namespace Weltador.Cloud.Client.Interfaces
{
    /// <summary>
    /// A resource that adds query parameters to its URL; null or empty adds none.
    /// </summary>
    public interface IQueryStringProvider
    {
        string GetQueryString();
    }
}
