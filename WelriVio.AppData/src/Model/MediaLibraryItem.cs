/*
 * Row of the media library item table with its server key, descriptive data, position and the
 * file's attachment state.
 */
using WelriVio.Data;
using WelriVio.Data.Sync;

namespace WelriVio.AppData.Model
{
    /// <summary>
    /// One media item of a library with the state of its file on the device.
    /// </summary>
    [Table(Name = DbTableName, Class = global::WelriVio.Database.MetaTableClass.Normal)]
    public class MediaLibraryItem : RemoteRow
    {
        public const string DbTableName = "fnd$media_library_item";

        /// <summary>
        /// Sets EntitySetName, which DataContext copies into each transition row for this item.
        /// </summary>
        public MediaLibraryItem() : base(DbTableName)
        {
            EntitySetName = "MediaLibraryItems";
        }

        /// <summary>
        /// LibraryId and LibraryItemId together form the server key.
        /// </summary>
        [Column(ServerPrimaryKey = true)]
        public string LibraryId { get; set; }

        [Column(ServerPrimaryKey = true)]
        public long? LibraryItemId { get; set; }

        [Column]
        public long? ItemId { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public string Description { get; set; }

        /// <summary>
        /// Latitude and Longitude are nullable, so an item can have no position.
        /// </summary>
        [Column]
        public double? Latitude { get; set; }

        [Column]
        public double? Longitude { get; set; }

        [Column]
        public string MediaFile { get; set; }

        [Column]
        public bool PrivateMediaItem { get; set; }

        [Column]
        public MediaType? MediaItemType { get; set; }

        /// <summary>
        /// Nullable, like MediaItemType, so either can be unset.
        /// </summary>
        [Column]
        public AttachmentStatus? AttachmentStatus { get; set; }

        [Column]
        public string FailReason { get; set; }
    }
}
