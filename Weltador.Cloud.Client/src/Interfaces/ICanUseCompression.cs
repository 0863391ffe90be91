namespace Weltador.Cloud.Client.Interfaces
{
    /// <summary>
    /// A resource whose reply may come gzip-compressed.
    /// </summary>
    public interface ICanUseCompression
    {
        bool ShouldUseCompression();
    }
}
