/*
 * Maps ClientKeysMap to the system table fnd$client_keys_map. TableName and ClientKeys form the
 * composite primary key, and ServerKeys holds the paired value as a plain string.
 */
using WelriVio.Data;
using System;
using WelriVio.AppData;

namespace WelriVio.AppData.Model
{
    [global::WelriVio.Data.TableAttribute(Name = "fnd$client_keys_map", Class = global::WelriVio.Database.MetaTableClass.System)]
    public partial class ClientKeysMap
    {
        [global::WelriVio.Data.ColumnAttribute(PrimaryKey = true)]
        public System.String TableName { get; set; }

        [global::WelriVio.Data.ColumnAttribute(PrimaryKey = true)]
        public System.String ClientKeys { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.String ServerKeys { get; set; }
    }
}
