using System.Collections.Generic;
using WelriVio.AppData.Messages;
using WelriVio.Data;
using WelriVio.Database;

namespace WelriVio.AppData.Model
{
    /// <summary>
    /// The data context of the framework's own tables: parameters, security, attachments, stored
    /// incoming messages and the cache status of cached entities, beside the sync bookkeeping of
    /// the base context.
    /// </summary>
    public class FwDataContext : DataContext
    {
        public FwDataContext(DbInternal db)
            : base(db)
        {
        }

        public Table<MobileClientParam> AppParameters => GetTable<MobileClientParam>();
        public Table<CacheStatus> CacheStatuses => GetTable<CacheStatus>();
        public Table<global::WelriVio.Data.ClientGeneratedKey> ClientGeneratedKeys => GetTable<global::WelriVio.Data.ClientGeneratedKey>();
        public Table<ClientSecurity> ClientSecurities => GetTable<ClientSecurity>();
        public Table<DocIssue> DocIssues => GetTable<DocIssue>();
        public Table<DocReferenceObject> DocReferenceObjects => GetTable<DocReferenceObject>();
        public Table<EdmApplication> EdmApplications => GetTable<EdmApplication>();
        public Table<EdmFile> EdmFiles => GetTable<EdmFile>();
        public Table<MediaLibrary> MediaLibraries => GetTable<MediaLibrary>();
        public Table<MediaLibraryItem> MediaLibraryItems => GetTable<MediaLibraryItem>();
        public Table<IgnoreMessageIn> IgnoreMessages => GetTable<IgnoreMessageIn>();
        public Table<MessageInRow> MessageIn => GetTable<MessageInRow>();
        public Table<MobileDocClass> MobileDocClasses => GetTable<MobileDocClass>();
        public Table<ObjectConnectionConfig> ObjectConnectionConfigs => GetTable<ObjectConnectionConfig>();
        public Table<FndTransactionSession> TransactionSessions => GetTable<FndTransactionSession>();

        /// <summary>
        /// Rows are looked up by their server keys.
        /// </summary>
        public DbRowHandlerCache CreateDbRowHandlerCache(DbCommand command, IAccessValue accessor)
            => CreateDbRowHandlerCache(command, accessor, KeyChoice.DefaultKey);

        public string GetObjKey(ObjPrimaryKey key) => (Find(key) as RemoteRow)?.ObjKey;

        public void ClearCacheTable(IMetaTable table)
        {
            ExecuteInTransaction(command =>
            {
                Builder.BuildSql(command, SqlSpec.CreateDelete(table.TableName, null));
                command.ExecuteNonQuery();
            });
        }

        /// <summary>
        /// Inserts the rows whose key is not stored yet and returns them; stored rows are left as
        /// they are.
        /// </summary>
        public IEnumerable<RemoteRow> InsertOrIgnoreCacheTable(IMetaTable table, IEnumerable<RemoteRow> rows)
        {
            var inserted = new List<RemoteRow>();
            ExecuteInTransaction(command =>
            {
                var handler = new DbRowHandler(command, table, Builder);
                foreach (var row in rows)
                {
                    if (row == null || handler.Exists(row))
                        continue;

                    handler.Insert(row);
                    inserted.Add(row);
                }
            });
            return inserted;
        }
    }
}
