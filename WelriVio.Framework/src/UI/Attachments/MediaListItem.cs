/*
 * Wraps one item of a record's media library so it can be shown as an entry of an attachment list,
 * keeping the library it came from.
 */
using WelriVio.AppData.Model;
using WelriVio.Data.Sync;

namespace WelriVio.Framework.UI.Attachments
{
    /// <summary>
    /// A picture (or other media) of the record's media library.
    /// </summary>
    public sealed class MediaListItem : AttachmentListItem
    {
        public MediaLibrary Library { get; }
        public MediaLibraryItem MediaItem { get; }

        /// <summary>
        /// The item's Name is shown when it is set, otherwise its Description; a null item gives no
        /// text.
        /// </summary>
        public override string Description => MediaItem?.Name ?? MediaItem?.Description;

        public MediaListItem(MediaLibrary library, MediaLibraryItem mediaItem)
        {
            Library = library;
            MediaItem = mediaItem;
            // Without a media item the entry reports NotDownloaded.
            Status = mediaItem?.AttachmentStatus ?? AttachmentStatus.NotDownloaded;
        }
    }
}
