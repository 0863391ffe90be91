using WelriVio.Data;

namespace WelriVio.AppData.Attachments.Media
{
    /// <summary>
    /// A media item kept apart from its library entry.
    /// </summary>
    [Table(Name = DbTableName, Class = global::WelriVio.Database.MetaTableClass.Normal)]
    public class MediaItem : RemoteRow
    {
        public const string DbTableName = "fnd$media_item";

        public MediaItem() : base(DbTableName)
        {
        }

        [Column(ServerPrimaryKey = true)]
        public long? ItemId { get; set; }
    }
}
