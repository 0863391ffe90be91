using WelriVio.Data;

namespace WelriVio.AppData.Model
{
    /// <summary>
    /// The media library of one record, identified by the record's entity and key reference.
    /// </summary>
    [Table(Name = DbTableName, Class = global::WelriVio.Database.MetaTableClass.Normal)]
    public class MediaLibrary : RemoteRow
    {
        public const string DbTableName = "fnd$media_library";

        public MediaLibrary() : base(DbTableName)
        {
            EntitySetName = "MediaLibraries";
        }

        [Column(ServerPrimaryKey = true)]
        public string LibraryId { get; set; }

        [Column]
        public string LuName { get; set; }

        [Column]
        public string KeyRef { get; set; }

        [Column]
        public bool MainLibrary { get; set; }
    }
}
