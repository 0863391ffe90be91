using WelriVio.Data;

namespace WelriVio.AppData.Model
{
    /// <summary>
    /// The key of a media item, as procedures pass it around.
    /// </summary>
    [Table(Name = DbTableName)]
    public class FndMediaKeys : RemoteRow
    {
        public const string DbTableName = "fnd_media_keys";

        public FndMediaKeys() : base(DbTableName)
        {
        }

        [Column]
        public long? ItemId { get; set; }
    }
}
