namespace Weltador.Cloud.Client.Types
{
    /// <summary>
    /// The content type of an uploaded stream.
    /// </summary>
    public enum DataFormat
    {
        Json,
        Binary
    }
}
