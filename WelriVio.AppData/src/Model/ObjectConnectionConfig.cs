using WelriVio.Data;

namespace WelriVio.AppData.Model
{
    /// <summary>
    /// Which attachment providers (documents, media) an entity has, and whether the server sends
    /// them with the data.
    /// </summary>
    [Table(Name = DbTableName, Class = global::WelriVio.Database.MetaTableClass.Normal)]
    public class ObjectConnectionConfig : RemoteRow
    {
        public const string DbTableName = "fnd$object_connection_config";

        public ObjectConnectionConfig() : base(DbTableName)
        {
        }

        [Column(ServerPrimaryKey = true)]
        public string Entity { get; set; }

        [Column(ServerPrimaryKey = true)]
        public string ProviderName { get; set; }

        [Column]
        public bool? Prefetch { get; set; }
    }
}
