/*
 * Lists document transfer states as an int enum with 15 distinct values, from REQUIRES_UPLOAD 0 to
 * Planned 14, plus alias names that reuse them.
 */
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
        /// <summary>
        /// Cancelled to Planned continue after UNKNOWN and take the values 9 to 14.
        /// </summary>
        Cancelled,
        Completed,
        Local,
        Notfound,
        Pictured,
        Planned,
        /// <summary>
        /// Every alias shares an earlier value. AvailableLocally, Pending and UPLOAD_PENDING all
        /// equal REQUIRES_UPLOAD, which is 0, so an unset field reads as each of them.
        /// </summary>
        AvailableLocally = REQUIRES_UPLOAD,
        DOWNLOAD_ERROR = DOWNLOAD_FAILED,
        DOWNLOAD_PENDING = REQUIRES_DOWNLOAD,
        DownloadError = DOWNLOAD_FAILED,
        Downloading = DOWNLOADING,
        GETTING = DOWNLOADING,
        GET_COMPLETED = DOWNLOADED,
        NotAvailableLocally = REQUIRES_DOWNLOAD,
        POSTING = UPLOADING,
        POST_COMPLETED = UPLOADED,
        Pending = REQUIRES_UPLOAD,
        UPLOAD_ERROR = UPLOAD_FAILED,
        UPLOAD_PENDING = REQUIRES_UPLOAD,
        UploadErrorRetry = UPLOAD_FAILED,
        Uploaded = UPLOADED,
        Uploading = UPLOADING
    }
}
