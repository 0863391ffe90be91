/*
 * Maps MobileClientParam to fnd$mobile_client_param, keyed by Parameter, which is the server
 * primary key and the sole unique index column. Value and ValueType are kept as plain strings.
 */
namespace WelriVio.AppData.Model
{
    [global::WelriVio.Data.TableAttribute(Name = "fnd$mobile_client_param", Class = global::WelriVio.Database.MetaTableClass.Normal)]
    [global::WelriVio.Data.IndexAttribute(Name = "ix_fnd$mobile_client_param", Columns = "Parameter", Unique = true)]
    public partial class MobileClientParam
    {
        [global::WelriVio.Data.ColumnAttribute(ServerPrimaryKey = true)]
        public System.String Parameter { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.String Value { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.String ValueType { get; set; }
    }
}
