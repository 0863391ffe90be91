/*
 * Maps CacheStatus to the system table fnd$cache_status. ProjectionName and EntityName form a
 * composite primary key, alongside a readiness flag and an optional last-update time. The
 * properties are plain auto-properties with no SetProperty call.
 */
namespace WelriVio.AppData.Model
{
    [global::WelriVio.Data.TableAttribute(Name = "fnd$cache_status", Class = global::WelriVio.Database.MetaTableClass.System)]
    public partial class CacheStatus
    {
        [global::WelriVio.Data.ColumnAttribute(PrimaryKey = true)]
        public System.String ProjectionName { get; set; }

        [global::WelriVio.Data.ColumnAttribute(PrimaryKey = true)]
        public System.String EntityName { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.Boolean IsReady { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.DateTime? LastUpdated { get; set; }
    }
}
