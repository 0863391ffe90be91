/*
 * Maps DatabaseInfo to fnd$database_info, declared with System = true rather than a table class.
 * ActivatedUser is the primary key and is limited to 30 characters. PasswordHash, limited to 64,
 * and Version are mandatory. MetadataBlob and NavigatorEntriesBlob are stored as byte arrays.
 */
namespace WelriVio.AppData.Model
{
    [global::WelriVio.Data.TableAttribute(Name = "fnd$database_info", System = true)]
    public partial class DatabaseInfo
    {
        [global::WelriVio.Data.ColumnAttribute(MaxLength = 30, PrimaryKey = true)]
        public System.String ActivatedUser { get; set; }

        [global::WelriVio.Data.ColumnAttribute(MaxLength = 64, Mandatory = true)]
        public System.String PasswordHash { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.DateTime Creation { get; set; }

        /// <summary>
        /// Int32 with Mandatory set. Because it is a value type, an unset Version reads as 0 rather
        /// than null.
        /// </summary>
        [global::WelriVio.Data.ColumnAttribute(Mandatory = true)]
        public System.Int32 Version { get; set; }

        [global::WelriVio.Data.ColumnAttribute(MaxLength = 30)]
        public System.String AppVersion { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public global::WelriVio.Data.Sync.InitializeStatus InitializeStatus { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.Byte[] MetadataBlob { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.Byte[] NavigatorEntriesBlob { get; set; }
    }
}
