/*
 * Maps ClientSecurity to fnd$mobile_client_security. Projection, GrantType and ObjectName are all
 * flagged as server primary key and together form the unique index, so each combination appears
 * once. The remaining columns are plain auto-properties.
 */
namespace WelriVio.AppData.Model
{
    [global::WelriVio.Data.TableAttribute(Name = "fnd$mobile_client_security", Class = global::WelriVio.Database.MetaTableClass.Normal)]
    [global::WelriVio.Data.IndexAttribute(Name = "ix_fnd$mobile_client_security", Columns = "Projection,GrantType,ObjectName", Unique = true)]
    public partial class ClientSecurity
    {
        [global::WelriVio.Data.ColumnAttribute(ServerPrimaryKey = true)]
        public System.String Projection { get; set; }

        [global::WelriVio.Data.ColumnAttribute(ServerPrimaryKey = true)]
        public System.String GrantType { get; set; }

        [global::WelriVio.Data.ColumnAttribute(ServerPrimaryKey = true)]
        public System.String ObjectName { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.String AppName { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.String AppVersion { get; set; }

        /// <summary>
        /// Non-nullable Boolean, so every row holds true or false, and it reads false when never
        /// set.
        /// </summary>
        [global::WelriVio.Data.ColumnAttribute()]
        public System.Boolean Granted { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.String Activity { get; set; }
    }
}
