using WelriVio.AppData.KeyMapping;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Utility;
using System.Linq;
using Transitions = WelriVio.Data.Transitions;
using MessageType = WelriVio.Data.Sync.MessageType;

namespace WelriVio.AppData.Messages
{
    /// <summary>
    /// Class for message OTHER (UPDATE/INSERT using server PK or modified row id)
    /// </summary>
    internal sealed class ResponseMessageIn : MessageIn
    {
        /// <summary>
        /// Sets the message type.
        /// </summary>
        public ResponseMessageIn() : base(MessageType.OTHER)
        {
        }

        /// <summary>
        /// Executes any operation resulting in the processing of one server message of this instance's type.
        /// </summary>
        /// <param Name="ctx">FW Data Context</param>
        /// <param Name="command">Database Command</param>
        /// <param Name="clientKeysMapper">Client Key mapper</param>
        /// <param Name="logger">Logger</param>
        /// <param Name="dataChangeSet">DataChangeSet to use</param>
        /// <param Name="transitionRow">Transition row which caused the operation execution</param>
        /// <param Name="isInitializing">If we are initializing this client</param>
        protected override void OnExecute(FwDataContext ctx, DbCommand command,
                                          IClientKeysMapper clientKeysMapper, ILogger logger,
                                          DataChangeSet dataChangeSet, Transitions.TransitionRow transitionRow,
                                          bool isInitializing)
        {
            // Do not allow update or Delete. We get the identifiers for the version updated or deleted on the server side, that may be no longer in local database.
            // Save Register is allowed, since it is a notation that we have posted the response to server already
            if (transitionRow != null && transitionRow.Operation == Transitions.OperationType.Delete || transitionRow != null && transitionRow.Operation == Transitions.OperationType.Update)
            {
                // Operator precedence makes this "(row and Delete) or (row and Update)"; any other
                // operation, or no transition row, falls through.
                return;
            }

            // A null result covers a missing Response object and a row with no column data; both
            // end processing without writing anything.
            var data = GetMessageData(ctx.Model, logger);
            if (data == null)
            {
                return;
            }

            if (clientKeysMapper != null)
            {
                // Server keys are swapped for client keys before any lookup, so the update below
                // matches rows the client created under its own keys.
                data = clientKeysMapper.MapServerToClientKeys(data);
            }

            // This error is occured when the client is initializing 
            // And the current lease with a null value in it
            if (transitionRow == null)
            {
                // With no transition row there is no local row id, so the row is found by its
                // server primary key.
                UpdateUsingServerPk(logger, ctx, command, data, dataChangeSet);
            }
            else
            {
                // The transition row's ModifiedRowId identifies the local row directly, bypassing
                // the key values in the message.
                UpdateUsingRowId(ctx, command, data, transitionRow.ModifiedRowId, dataChangeSet);
            }
            // Runs after either update path, including when that path returned early without
            // updating anything.
            RecordIgnoreMessageIn(ctx, command, data);
        }

        /// <summary>
        /// Gets message table data.
        /// </summary>
        private MessageTableData GetMessageData(IMetaModel metaModel, ILogger logger)
        {
            var jsonObject = ReadDataAsJson();
            if (jsonObject != null)
            {
                // The table data is nested under "Response"; if that property is missing or not an
                // object, the cast yields null and the warning below is logged.
                jsonObject = jsonObject["Response"] as Newtonsoft.Json.Linq.JObject;
            }

            if (jsonObject == null)
            {
                // Log warning, sometimes the message text is missing.
                logger?.Warning("Received message without message text (Check failed transactions).");

                return null;
            }

            // Only the first table entry is used; any further entries in the response are ignored.
            var data = MessageUtils.ExtractTableData(metaModel, jsonObject, logger).FirstOrDefault();
            // FirstOrDefault may return null; that null passes through unchanged and ends
            // processing in OnExecute.
            if (data != null && data.RowData.ColumnData.Count == 0)
            {
                // Null columns should not be processed.
                return null;
            }
            return data;
        }

        /// <summary>
        /// Updates the client data corresponding to the server side information for the supplied primary key
        /// </summary>
        private void UpdateUsingServerPk(ILogger logger, FwDataContext ctx, DbCommand command, MessageTableData data, DataChangeSet dataChangeSet)
        {
            var metaTable = ctx.Model.GetTable(data.TableName);

            // Don't try to update unless primary key is complete
            var pk = ObjPrimaryKey.FromPrimaryKey(metaTable, data.RowData.ColumnData);
            // A null key means some primary key column is absent from the message; updating with
            // it could match the wrong rows.
            if (pk == null)
            {
                logger.Warning("ResponseUsingServerPk missing primary key for " + data.TableName + " record. Ignoring message.");
                return;
            }

            var accessor = new MessageRowDataAccessor();
            // KeyChoice.ServerKeys makes the handler locate the row by the primary key values in
            // the message data.
            ctx.CreateDbRowHandlerCache(command, accessor, KeyChoice.ServerKeys).GetHandler(metaTable).Update(data.RowData);

            if (dataChangeSet != null)
            {
                // With a SyncRowId only that row is reported as changed; otherwise the whole table
                // is marked changed, since the exact row is unknown.
                if (data.RowData.SyncRowId.HasValue)
                {
                    dataChangeSet.AddRow(metaTable, data.RowData.SyncRowId.Value);
                }
                else
                {
                    dataChangeSet.AddTable(metaTable);
                }
            }
        }

        /// <summary>
        /// Updates the client data for the row corresponding to the supplied rowId.
        /// </summary>
        private void UpdateUsingRowId(FwDataContext ctx, DbCommand command, MessageTableData data, long rowId, DataChangeSet dataChangeSet)
        {
            var metaTable = ctx.Model.GetTable(data.TableName);
            var autoInc = metaTable.AutoIncrement();
            if (autoInc == null)
            {
                // Tables without an auto-increment column cannot be addressed by row id, so the
                // response is skipped for them.
                return;
            }

            var accessor = new MessageRowDataAccessor(true);
            // The row id goes into the accessor as the auto-increment value, which
            // KeyChoice.AutoIncrement uses as the update key.
            accessor.AddValue(autoInc, rowId);

            ctx.CreateDbRowHandlerCache(command, accessor, KeyChoice.AutoIncrement).GetHandler(metaTable).Update(data.RowData);

            dataChangeSet?.AddRow(metaTable, rowId);
        }

        /// <summary>
        /// Saves the data as an ignore message register row.
        /// </summary>
        /// <param Name="ctx">A valid ctx</param>
        /// <param Name="command">Database command</param>
        /// <param Name="data">The data</param>
        private void RecordIgnoreMessageIn(FwDataContext ctx, DbCommand command, MessageTableData data)
        {
            var row = CreateIgnoreMessageInRow(data);
            if (row != null)
            {
                // Don't need a sync row id
                ctx.CreateDbRowHandler<IgnoreMessageIn>(command).UpsertRow(row);
            }
        }
    }

}
