/*
 * Applies one incoming insert, update or delete sync message to the local database. The payload's
 * "sync" JSON object is split into per-table entries. An entry that matches an IgnoreMessageIn row
 * is skipped, and that row is deleted. Every other entry has its keys mapped from server to client
 * form and its table name converted, and its row is then upserted, updated or deleted, found
 * either by primary key or by ObjKey. Affected rows or tables are added to the DataChangeSet. When
 * no outer command is given, each entry runs in its own transaction, and ExecuteInOwnTransaction
 * also brackets the work with a lookup of the related transition row and a later TransitionRowSent
 * call.
 */
using WelriVio.AppData.KeyMapping;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Data.Sync;
using WelriVio.Data.Transitions;
using WelriVio.Database;
using WelriVio.Localization;
using WelriVio.Utility;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using MessageType = WelriVio.Data.Sync.MessageType;
using IClientKeysMapper = WelriVio.AppData.KeyMapping.IClientKeysMapper;
using ClientKeysMap = WelriVio.Data.Transitions.ClientKeysMap;

namespace WelriVio.AppData.Messages
{
   internal sealed class DataChangeMessageIn : MessageIn
   {
      public DataChangeMessageIn(MessageType messageType) : base(messageType)
      {
      }

      /// <summary>
      /// Uses three separate transactions: the transition row lookup, the data changes (OnExecute
      /// with a null command, so one transaction per table entry), and TransitionRowSent. If
      /// OnExecute throws, TransitionRowSent is never reached.
      /// </summary>
      public void ExecuteInOwnTransaction(FwDataContext ctx, IClientKeysMapper clientKeysMapper, ILogger logger, DataChangeSet dataChangeSet, bool isInitializing)
      {
         IDbRowHandler<TransitionRow> transitionRowHandler = null;
         TransitionRow transitionRow = null;
         if (ClientRelatedMessageId.HasValue)
         {
            ctx.ExecuteInTransaction(command =>
            {
               transitionRowHandler = ctx.CreateDbRowHandler<TransitionRow>(command);
               transitionRow = new TransitionRow();
               transitionRow.RowId = ClientRelatedMessageId.Value;
               // When no row exists for ClientRelatedMessageId, transitionRow is reset to null, so
               // the final step is skipped.
               if (!transitionRowHandler.SelectRow(transitionRow))
               {
                  transitionRow = null;
               }
            });
         }

         OnExecute(ctx, null, clientKeysMapper, logger, dataChangeSet, transitionRow, isInitializing);

         if (transitionRow != null)
         {
            ctx.ExecuteInTransaction(command =>
            {
               // A new handler is created because the earlier one was bound to the first
               // transaction's command.
               transitionRowHandler = ctx.CreateDbRowHandler<TransitionRow>(command);
               TransitionRowSent(ctx, clientKeysMapper, transitionRowHandler, transitionRow);
            });
         }
      }

      protected override void OnExecute(FwDataContext ctx, DbCommand command, IClientKeysMapper clientKeysMapper, ILogger logger, DataChangeSet dataChangeSet, TransitionRow transitionRow, bool isInitializing)
      {
         InitializeStatus? status = ctx.DatabaseInfos.Select(x => x.InitializeStatus).FirstOrDefault();
         // A null result means there is no JSON, no "sync" object, or no extractable table data,
         // and execution ends without changes.
         MessageData messageData = GetMessageData(ctx.Model, logger);

         if (messageData == null)
         {
            return;
         }

         // With a caller-supplied command, all entries share that command and one set of caches.
         // cacheObjKey, built with KeyChoice.ProvideRowVersion, is the cache used when a row is
         // located by ObjKey.
         if (command != null)
         {
            DbRowHandlerCache cacheServerPk = ctx.CreateDbRowHandlerCache(command, new MessageRowDataAccessor());
            DbRowHandlerCache cacheObjKey = ctx.CreateDbRowHandlerCache(command, new MessageRowDataAccessor(true), KeyChoice.ProvideRowVersion);
            IDbRowHandler<IgnoreMessageIn> handlerIgnoreMessageIn = ctx.CreateDbRowHandler<IgnoreMessageIn>(command);

            foreach (MessageTableData data in messageData.TableData)
            {
               if (ShouldProcessMessageIn(handlerIgnoreMessageIn, data))
               {
                  SyncRowData(logger, ctx, clientKeysMapper, cacheServerPk, cacheObjKey, data, dataChangeSet, isInitializing);
               }
            }
         }
         else
         {
            foreach (MessageTableData data in messageData.TableData)
            {

               // Each entry gets its own transaction with fresh caches and handlers bound to that
               // transaction's command.
               ctx.ExecuteInTransaction(innerCommand =>
               {
                  DbRowHandlerCache cacheServerPk = ctx.CreateDbRowHandlerCache(innerCommand, new MessageRowDataAccessor());
                  DbRowHandlerCache cacheObjKey = ctx.CreateDbRowHandlerCache(innerCommand, new MessageRowDataAccessor(true), KeyChoice.ProvideRowVersion);
                  IDbRowHandler<IgnoreMessageIn> handlerIgnoreMessageIn = ctx.CreateDbRowHandler<IgnoreMessageIn>(innerCommand);

                  if (ShouldProcessMessageIn(handlerIgnoreMessageIn, data))
                  {
                     SyncRowData(logger, ctx, clientKeysMapper, cacheServerPk, cacheObjKey, data, dataChangeSet, isInitializing);
                  }
               });
            }
         }
      }

      private MessageData GetMessageData(IMetaModel metaModel, ILogger logger)
      {
         MessageData messageData = new MessageData();
         JObject jsonData = ReadDataAsJson();

         if (jsonData != null)
         {
            // The "as JObject" cast makes a "sync" value that is not an object behave as if it
            // were missing.
            jsonData = jsonData["sync"] as JObject;
         }

         if (jsonData == null)
         {
            return null;
         }

         messageData.TableData = MessageUtils.ExtractTableData(metaModel, jsonData, logger);

         if (messageData.TableData == null)
         {
            return null;
         }

         return messageData;
      }

      /// <summary>
      /// A matching marker row is consumed: it is deleted and the entry is skipped, so one marker
      /// suppresses only one message. When no marker can be built (null), the entry is always
      /// processed.
      /// </summary>
      private bool ShouldProcessMessageIn(IDbRowHandler<IgnoreMessageIn> rowHandler, MessageTableData data)
      {
         IgnoreMessageIn clientTableSyncRow = CreateIgnoreMessageInRow(data);

         if (clientTableSyncRow != null && rowHandler.Exists(clientTableSyncRow))
         {
            rowHandler.DeleteRow(clientTableSyncRow);
            return false;
         }

         return true;
      }

      private void SyncRowData(ILogger logger, FwDataContext ctx, IClientKeysMapper keyMapper, DbRowHandlerCache cacheServerPk, DbRowHandlerCache cacheObjKey, MessageTableData data, DataChangeSet dataChangeSet, bool isInitializing)
      {
         // map server keys to client keys before care
         if (keyMapper != null)
         {
            data = keyMapper.MapServerToClientKeys(data);
         }

         // The server's entity name becomes the local table name, e.g. "WorkOrderLine" becomes
         // "work_order_line".
         string tableName = MessageUtils.ServerTableNameToClientTableName(data.TableName);
         // The converted name is written back into data, so everything after this line sees the
         // client table name.
         data.TableName = tableName;
         IMetaTable table = ctx.Model.GetTable(data.TableName);

         switch (MessageType)
         {
            case MessageType.INSERT:
               SyncInsertRowData(logger, table, cacheServerPk, data, ctx, isInitializing);
               break;

            case MessageType.UPDATE:
               SyncUpdateRowData(logger, table, cacheServerPk, cacheObjKey, data, ctx, isInitializing);
               break;

            case MessageType.DELETE:
               SyncDeleteRowData(logger, table, cacheServerPk, cacheObjKey, data, ctx, keyMapper);
               break;

            default:
               // Any message type other than INSERT, UPDATE or DELETE ends processing of this
               // entry with an exception.
               throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, Strings.InvalidMessageType, MessageType));
         }

         if (dataChangeSet != null)
         {
            // The update path sets SyncRowId from the local row it found. When SyncRowId is null,
            // the whole table is marked as changed instead of a single row.
            if (data.RowData.SyncRowId.HasValue)
            {
               dataChangeSet.AddRow(table, data.RowData.SyncRowId.Value);
            }
            else
            {
               dataChangeSet.AddTable(table);
            }
         }
      }

      /// <summary>
      /// Inserts need a complete primary key in the message columns. Without one, the entry is only
      /// logged and dropped. The upsert goes through the server-key cache.
      /// </summary>
      private void SyncInsertRowData(ILogger logger, IMetaTable table, DbRowHandlerCache cacheServerPk, MessageTableData data, FwDataContext ctx, bool isInitializing)
      {
         if (ObjPrimaryKey.FromPrimaryKey(table, data.RowData.ColumnData) != null)
         {
            if (!isInitializing) // at initialization we must not check reference columns because the referenced data might not be there
            {
               data.RowData.ColumnData = CheckAndMapReferencedClientKeys(ctx, table, data.RowData.ColumnData);
            }
            cacheServerPk.GetHandler(table).Upsert(data.RowData);
         }
         else
         {
            logger.Warning("SyncInsert missing primary key for " + table.TableName + " record. Ignoring message.");
         }
      }

      /// <summary>
      /// For each reference relation, builds the parent's key from this row's foreign-key values
      /// and looks it up in ClientKeysMap under the parent's server table name. If a mapping is
      /// found, the foreign-key values are replaced with the parent's client key. For example, a
      /// child column holding server key S1 of a parent mapped to client key C9 ends up holding C9.
      /// The input is copied first, so the caller's dictionary is never modified.
      /// </summary>
      private IReadOnlyDictionary<string, object> CheckAndMapReferencedClientKeys(FwDataContext ctx, IMetaTable table, IReadOnlyDictionary<string, object> input)
      {
         Dictionary<string, object> output = input.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
         var refRelations = table.Model.GetRelations(table).Where(x => x.RelationType == RelationType.Reference).ToList().Where(x => x != null);

         foreach (var relation in refRelations)
         {

            // Pairs each parent column name with the child column at the same position in the
            // relation.
            Dictionary<string, string> refColNamesToCols = relation.ReferencedColumns.Zip(relation.Columns, (refCol, col) => new KeyValuePair<string, string>(refCol.ColumnName, col.ColumnName)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            Dictionary<string, object> serverPk = new Dictionary<string, object>();

            foreach (var refCol in refColNamesToCols)
            {
               // Only foreign-key columns present in the message contribute to the parent key.
               if (output.ContainsKey(refCol.Value))
               {
                  serverPk.Add(refCol.Key, output[refCol.Value]);
               }
            }
            var parentKeyRef = ObjPrimaryKey.FromPrimaryKey(relation.ReferencedTable, serverPk)?.ToKeySeparatedValues();

            if (parentKeyRef != null && relation.ReferencedTable != null)
            {
               ClientKeysMap mapping = ctx.ClientKeysMap.FirstOrDefault(x => x.TableName == MessageUtils.ClientTableNameToServerTableName(relation.ReferencedTable.TableName) && x.ServerKeys == parentKeyRef);

               if (mapping != null)
               {
                  ObjPrimaryKey clientPk = ObjPrimaryKey.FromKeySeparatedValues(relation.ReferencedTable, mapping.ClientKeys);
                  var pk = clientPk.Values;
                  foreach (var key in pk)
                  {
                     if (refColNamesToCols.ContainsKey(key.Item1.ColumnName))
                     {
                        string clientCol = refColNamesToCols[key.Item1.ColumnName];
                        output[clientCol] = key.Item2;
                     }
                     else
                     {
                        // A client key column with no counterpart in the relation keeps its
                        // message value, and only a warning is logged.
                        Logger.Current.Warning("Could not map key '$" + key.Item1.ColumnName + " for reference when inserting a new record into '" + table.TableName + "'");
                     }
                  }
               }
            }
         }

         return output;
      }

      /// <summary>
      /// Locates the local row first by the message key. If that fails, it translates the server
      /// key through ClientKeysMap and tries the resulting client key. The update itself goes
      /// through whichever cache matches how the key was obtained.
      /// </summary>
      private void SyncUpdateRowData(ILogger logger, IMetaTable table, DbRowHandlerCache cacheServerPk, DbRowHandlerCache cacheObjKey, MessageTableData data, FwDataContext ctx, bool isInitializing)
      {
         bool usingObjKey;
         ObjPrimaryKey key = GetPrimaryKey(table, ctx, data, out usingObjKey);
         if (key != null)
         {
            RemoteRow row = ctx.Find(key) as RemoteRow;
            if (row == null)
            {
               string clientKeys = ctx.ClientKeysMap.Where(x => x.TableName == MessageUtils.ClientTableNameToServerTableName(table.TableName) && x.ServerKeys  == key.ToKeySeparatedValues()).Select(x => x.ClientKeys).FirstOrDefault();
               row = clientKeys != null ? ctx.Find(ObjPrimaryKey.FromKeySeparatedValues(table, clientKeys)) as RemoteRow : null;
            }

            if (!isInitializing && row != null)
            {
               // Outside initialization, reference values pointing at parents that have a client
               // key mapping are removed, so the row's existing local references are not
               // overwritten with server keys.
               data.RowData.ColumnData = RemoveReferenceColumnData(ctx, table, data.RowData.ColumnData, row);
            }

            // Null when no local row was found, which makes SyncRowData mark the whole table
            // instead of one row.
            data.RowData.SyncRowId = row?.RowId;

            (usingObjKey ? cacheObjKey : cacheServerPk).GetHandler(table).Update(data.RowData);
         }
         else
         {
            logger.Warning("SyncUpdate missing primary key for " + table.TableName + " record. Ignoring message.");
         }
      }

      /// <summary>
      /// Passes every column through except non-null reference-source values whose parent key,
      /// built via the relation, appears in ClientKeysMap. To build that key, each candidate value
      /// is written into the in-memory row first, and the row keeps that value. Columns unknown to
      /// the table, non-reference columns and null values are always kept.
      /// </summary>
      private IReadOnlyDictionary<string, object> RemoveReferenceColumnData(FwDataContext ctx, IMetaTable table, IReadOnlyDictionary<string, object> input, RemoteRow row)
      {
         Dictionary<string, object> output = new Dictionary<string, object>();

         foreach (var kvp in input)
         {
            IMetaDataMember memeber = table.DataMembers.Where(x => x.ColumnName == kvp.Key).FirstOrDefault();
            bool addToOutput = true;

            if (memeber != null && memeber.IsReferenceSource && kvp.Value != null)
            {
               var oldValue = row[memeber.PropertyName];
               row[memeber.PropertyName] = kvp.Value;
               var refRelations = table.Model.GetRelations(table).Where(x => x.RelationType == RelationType.Reference && x.Columns.Any(y => y.ColumnName == kvp.Key)).ToList();

               foreach (var relation in refRelations)
               {
                  ObjPrimaryKey pk = ObjPrimaryKey.FromRelation(table.Model, relation, row);

                  if (ctx.ClientKeysMap.Any(x => x.TableName == MessageUtils.ClientTableNameToServerTableName(relation.ReferencedTable.TableName) && x.ServerKeys == pk.ToKeySeparatedValues()))
                  {
                     addToOutput = false;
                     // One matching relation is enough to drop the column.
                     break;
                  }
               }
            }

            if (addToOutput)
            {
               output.Add(kvp.Key, kvp.Value);
            }
         }

         return new ReadOnlyDictionary<string, object>(output);
      }
      /// <summary>
      /// Deletes through the cache that matches how the key was found. It then unregisters the key
      /// mapping on the same command, so the mapping removal shares the delete's transaction.
      /// </summary>
      private void SyncDeleteRowData(ILogger logger, IMetaTable table, DbRowHandlerCache cacheServerPk, DbRowHandlerCache cacheObjKey, MessageTableData data, FwDataContext ctx, IClientKeysMapper keyMapper)
      {
         bool usingObjKey;
         ObjPrimaryKey key = GetPrimaryKey(table, ctx, data, out usingObjKey);

         if (key != null)
         {
            DbRowHandler rowHandler = usingObjKey ? cacheObjKey.GetHandler(table) : cacheServerPk.GetHandler(table);
            rowHandler.Delete(data.RowData);
            UnregisterKeyMapping(ctx, rowHandler.Command, keyMapper, key);
         }
         else
         {
            logger.Warning("SyncDelete missing primary key for " + table.TableName + " record. Ignoring message.");
         }
      }

      /// <summary>
      /// Prefers ObjKey: if the message carries one and a local row has it, the key comes from that
      /// local row and usingObjKey is true. Otherwise, including when an ObjKey is present but
      /// matches no row, the key is built from the message columns and may be null.
      /// </summary>
      private static ObjPrimaryKey GetPrimaryKey(IMetaTable table, FwDataContext ctx, MessageTableData data, out bool usingObjKey)
      {
         string objKey = data.GetRowValue("ObjKey");

         if (!string.IsNullOrEmpty(objKey))
         {
            ObjPrimaryKey pk = GetPrimaryKeyFromObjKey(ctx, table, objKey);

            if (pk != null)
            {
               usingObjKey = true;
               return pk;
            }
         }

         usingObjKey = false;
         return ObjPrimaryKey.FromPrimaryKey(table, data.RowData.ColumnData);
      }

      private static ObjPrimaryKey GetPrimaryKeyFromObjKey(FwDataContext ctx, IMetaTable table, string objKey)
      {
         var queryableTable = ctx.GetTable(table) as IQueryable<RemoteRow>;
         // Returns null when the table cannot be queried as RemoteRow or when no row has this
         // ObjKey.
         var row = queryableTable == null ? null : queryableTable.FirstOrDefault(x => x.ObjKey == objKey);
         if (row == null)
         {
            return null;
         }

         // The key is read from the local row, so it is the client-side key rather than the server
         // key from the message.
         return ObjPrimaryKey.FromPrimaryKey(table, row);
      }
   }
}
