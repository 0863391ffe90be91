using WelriVio.Data;

namespace WelriVio.AppData.Model
{
    /// <summary>
    /// A document class and whether its files are pushed to the device.
    /// </summary>
    [Table(Name = DbTableName, Class = global::WelriVio.Database.MetaTableClass.Normal)]
    public class MobileDocClass : RemoteRow
    {
        public const string DbTableName = "fnd$mobile_doc_class";

        public MobileDocClass() : base(DbTableName)
        {
        }

        [Column(ServerPrimaryKey = true)]
        public string DocClass { get; set; }

        [Column]
        public FndBoolean? PushToMobile { get; set; }
    }
}
