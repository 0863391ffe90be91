/*
 * Maps ClientGeneratedKey to the system table fnd$client_generated_key, pairing a table name and a
 * column name with an Int64 ClientId. No column carries a primary-key flag, so the unique index on
 * TableName and ColumnName is the only declared key. That index allows one row per table and
 * column pair. Setters route through SetProperty with the property name.
 */
using System;
using WelriVio.Data;

namespace WelriVio.AppData.Model
{
    [global::WelriVio.Data.TableAttribute(Name = "fnd$client_generated_key", Class = global::WelriVio.Database.MetaTableClass.System)]
    [global::WelriVio.Data.IndexAttribute(Name = "ix_fnd$client_generated_key", Columns = "TableName, ColumnName", Unique = true)]
    public partial class ClientGeneratedKey
    {
        private global::System.String _tableName;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_tableName")]
        public String TableName
        {
            get { return _tableName; }
            set { SetProperty(ref _tableName, value, "TableName"); }
        }

        private global::System.String _columnName;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_columnName")]
        public String ColumnName
        {
            get { return _columnName; }
            set { SetProperty(ref _columnName, value, "ColumnName"); }
        }

        /// <summary>
        /// Int64 is a value type, so a new row holds 0 here until a value is assigned.
        /// </summary>
        private System.Int64 _clientId;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_clientId")]
        public Int64 ClientId
        {
            get { return _clientId; }
            set { SetProperty(ref _clientId, value, "ClientId"); }
        }
    }
}
