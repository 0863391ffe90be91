namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    /// <summary>
    /// The upload states come first (0 to 3), then the download states (4 to 7), then UNKNOWN (8).
    /// </summary>
    public enum DocumentStatus
    {
        REQUIRES_UPLOAD,
        UPLOADING,
        UPLOADED,
        UPLOAD_FAILED,
        REQUIRES_DOWNLOAD,
        DOWNLOADING,
        DOWNLOADED,
        DOWNLOAD_FAILED,
        UNKNOWN
    }
}
