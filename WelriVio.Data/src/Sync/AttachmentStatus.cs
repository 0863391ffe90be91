namespace WelriVio.Data.Sync
{
    /// <summary>
    /// Where a document or media file stands between the device and the server. A file row with no
    /// status yet holds null; the media names are the same states under their older names.
    /// </summary>
    public enum AttachmentStatus
    {
        UploadQueued,
        Uploading,
        Uploaded,
        UploadFailed,
        DownloadQueued,
        Downloading,
        Available,
        DownloadFailed,
        NotDownloaded,
        Downloaded = Available,
        PendingUpdateToServer = UploadQueued,
        UploadingToServer = Uploading,
        UploadingToServerSuccess = Uploaded,
        UploadingToServerFailed = UploadFailed,
        PendingDownloadFromServer = DownloadQueued,
        DownloadingFromServer = Downloading,
        DownloadingFromServerSuccess = Available,
        DownloadingFromServerFailed = DownloadFailed
    }
}
