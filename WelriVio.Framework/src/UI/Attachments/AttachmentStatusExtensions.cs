/*
 * Turns an attachment status into the localized text shown in attachment lists and detail forms.
 * Queued uploads and downloads share one text, as do both failure kinds.
 */
using WelriVio.Data.Sync;
using WelriVio.Localization;

namespace WelriVio.Framework.UI.Attachments
{
    public static class AttachmentStatusExtensions
    {
        /// <summary>
        /// The text a list shows for a document's or picture's status.
        /// </summary>
        public static string ToLocalisedString(this AttachmentStatus status)
        {
            switch (status)
            {
                case AttachmentStatus.UploadQueued:
                case AttachmentStatus.DownloadQueued:
                    return Strings.Waiting;
                case AttachmentStatus.Uploading:
                    return Strings.UploadingDocuments;
                case AttachmentStatus.Downloading:
                    return Strings.DownloadingDocuments;
                case AttachmentStatus.UploadFailed:
                case AttachmentStatus.DownloadFailed:
                    return Strings.Failed;
                case AttachmentStatus.NotDownloaded:
                    return Strings.None;
                // Every status not listed above, including any added to the enum later, is shown
                // as Ok.
                default:
                    return Strings.Ok;
            }
        }
    }
}
