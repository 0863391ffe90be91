/*
 * Describes one row of the client_generated_key system table, which holds a long ClientId for a
 * table and column pair. The unique index allows at most one row per pair. Each setter goes
 * through RowBase.SetProperty rather than assigning the field directly.
 */
using System;
using WelriVio.Database;

namespace WelriVio.Data
{
    [Table(System = true, Name = DbTableName)]
    [Index(Columns = "TableName, ColumnName",
        Unique = true, Name = "ix_client_generated_key")]
    public class ClientGeneratedKey : RowBase
    {

        public const string DbTableName = "client_generated_key";

        private string _tableName;
        private string _columnName;
        private long _clientId;

        /// <summary>
        /// Storage names the backing field through nameof, so the mapping follows the field if it
        /// is renamed.
        /// </summary>
        [Column(Storage = nameof(_tableName))]
        public string TableName
        {
            get => _tableName;
            set => SetProperty(ref _tableName, value);
        }

        [Column(Storage = nameof(_columnName))]
        public string ColumnName
        {
            get => _columnName;
            set => SetProperty(ref _columnName, value);
        }

        [Column(Storage = nameof(_clientId))]
        public long ClientId
        {
            get => _clientId;
            set => SetProperty(ref _clientId, value);
        }
    }
}
