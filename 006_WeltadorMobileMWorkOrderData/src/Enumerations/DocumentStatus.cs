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
        UNKNOWN,
        AvailableLocally,
        Cancelled,
        Completed,
        DOWNLOAD_ERROR,
        DOWNLOAD_PENDING,
        Download,
        DownloadError,
        DownloadFailed,
        DownloadInProgress,
        Downloaded,
        Downloading,
        GETTING,
        GET_COMPLETED,
        Local,
        None,
        NotAvailableLocally,
        NotYetDownloaded,
        Notfound,
        POSTING,
        POST_COMPLETED,
        Pending,
        Pictured,
        Planned,
        Queued,
        UPLOAD_ERROR,
        UPLOAD_PENDING,
        Unknown,
        Upload,
        UploadErrorRetry,
        UploadFailed,
        Uploaded,
        Uploading
    }
}
