/*
 * Stores the client's side of sync in the local database, using a DataContext that the subclass
 * supplies. Local changes wait as TransitionRow rows with their TransitionRowField values and are
 * turned into MessageOut values. Their SyncState then moves from Unsent to Sent or Failed through
 * UpdateTransitionRows, and PrepareFailedMessagesOutForResend handles the failed rows. Each server
 * message is applied in one ExecuteInTransaction call in ProcessMessageIn: its rows, the next
 * initialize status, removal of the transition row it answers, and a MessageInReceipt that
 * GetMessageInReceipts later hands back and ClearMessageInReceipts drops. After that call the meta
 * model is reloaded when initialization ended or custom field, enumeration or relation rows were
 * applied.
 */
using WelriVio.Data;
using WelriVio.Data.Sync;
using WelriVio.Data.Transitions;
using WelriVio.Database;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MessageType = WelriVio.Data.Sync.MessageType;

namespace WelriVio.Services.Sync
{
    /// <summary>
    /// Keeps the sync state in the local database: the initialize status in database_info, the local
    /// changes to send in the transition tables and the ids of the applied server messages in the
    /// message receipts, until the server has been told of them.
    /// </summary>
    public abstract class SyncDataHandlerBase : ISyncDataHandler
    {
        /// <summary>
        /// Logger may be null; its one use here, in HandleFailedMessages, goes through ?.
        /// </summary>
        protected SyncDataHandlerBase(ILogger logger)
        {
            Logger = logger;
        }

        protected ILogger Logger { get; }

        /// <summary>
        /// Every public method fetches the context at least once; it supplies the tables, the meta
        /// model and the transactions used below.
        /// </summary>
        protected abstract DataContext GetDataContext();

        /// <summary>
        /// ProcessMessageIn calls this after its ExecuteInTransaction call returns, at most once
        /// per message.
        /// </summary>
        protected abstract void ReloadMetaModel();

        public InitializeStatus GetInitializeStatus()
        {
            // Only the first database_info row is read, and an empty table gives Unknown.
            var info = GetDataContext().GetTable<DatabaseInfo>().ToArray().FirstOrDefault();
            return info?.InitializeStatus ?? InitializeStatus.Unknown;
        }

        public void UpdateInitializeStatus(InitializeStatus initStatus)
        {
            var ctx = GetDataContext();
            ctx.ExecuteInTransaction(command => SetInitializeStatus(ctx, command, initStatus));
        }

        /// <summary>
        /// Each inner array holds one transition's unsent rows in RowId order. The groups are
        /// ordered by the transition's lowest RowId, and sent rows count towards that lowest id.
        /// Example: T1 has unsent rows 3 and 4; T2 has row 1 sent and row 5 unsent. T2 (minimum 1)
        /// comes first with [5], then T1 with [3, 4]. A transition whose rows are all sent leaves
        /// an empty group, which is dropped.
        /// </summary>
        public IEnumerable<IEnumerable<MessageOut>> GetMessagesOutGrouped()
        {
            var ctx = GetDataContext();
            // The rows are read before their fields: a transition written in between has both, or
            // neither is seen.
            var rows = ctx.GetTable<TransitionRow>().ToArray();
            // A lookup gives an empty sequence for a row with no fields, so CreateMessageOut then
            // sends an empty value set.
            var fields = ctx.GetTable<TransitionRowField>().ToArray().ToLookup(x => x.TransitionRowId);
            // A transition with a failed row waits until that row is mended, so the server gets its
            // rows in order.
            return rows
                .GroupBy(x => x.TransitionId)
                .Where(x => x.All(row => row.SyncState != SyncState.Failed))
                .OrderBy(x => x.Min(row => row.RowId))
                .Select(x => x.Where(row => row.SyncState == SyncState.Unsent).OrderBy(row => row.RowId)
                    .Select(row => CreateMessageOut(ctx.Model, row, fields[row.RowId])).ToArray())
                .Where(x => x.Length > 0)
                .ToArray();
        }

        /// <summary>
        /// Flat list of every unsent row in RowId order, with neither the grouping nor the hold on
        /// failed transitions: unsent rows of a transition that has a failed row are included here.
        /// </summary>
        public IEnumerable<MessageOut> GetMessagesOut()
        {
            var ctx = GetDataContext();
            var rows = ctx.GetTable<TransitionRow>().ToArray();
            var fields = ctx.GetTable<TransitionRowField>().ToArray().ToLookup(x => x.TransitionRowId);
            return rows
                .Where(x => x.SyncState == SyncState.Unsent)
                .OrderBy(x => x.RowId)
                .Select(x => CreateMessageOut(ctx.Model, x, fields[x.RowId]))
                .ToArray();
        }

        /// <summary>
        /// ClientMessageId carries the TransitionRow RowId, as CreateMessageOut sets it. Ids with
        /// no stored row are skipped.
        /// </summary>
        public void SetMessagesSent(IEnumerable<MessageOut> sentMessages)
        {
            UpdateTransitionRows(sentMessages.Select(x => x.ClientMessageId), row => row.SyncState = SyncState.Sent);
        }

        /// <summary>
        /// tableName gets the local name of the last table a row was applied to, or null when no
        /// row was applied. The message data is built from the model before the transaction starts.
        /// </summary>
        public void ProcessMessageIn(MessageIn message, DataChangeSet dataChangeSet, out string tableName)
        {
            var ctx = GetDataContext();
            var data = message.GetMessageData(ctx.Model);
            string lastTable = null;
            // INITENDED reloads the meta model even when it carries no rows.
            var reloadMetaModel = message.MessageType == MessageType.INITENDED;
            ctx.ExecuteInTransaction(command =>
            {
                // The app tables are prepared before any row of the same INITSTARTED message is
                // applied.
                if (message.MessageType == MessageType.INITSTARTED)
                    ctx.InitializeAppTables(command);
                // The server's keys for rows this device numbered itself.
                if (message.MessageType == MessageType.PRIMARY_KEY_UPDATE && data?.TableData != null)
                    ctx.RegisterClientKeys(command, null, data.TableData.Select(x => new ClientKeysMap
                    {
                        TableName = Convert.ToString(x.RowData.Data["table_name"]),
                        ClientKeys = Convert.ToString(x.RowData.Data["client_keys"]),
                        ServerKeys = Convert.ToString(x.RowData.Data["server_keys"])
                    }).ToArray());
                // ApplyRow takes its handler for each table from this cache; the handlers read row
                // values through MessageRowDataAccessor with the default key.
                var cache = ctx.CreateDbRowHandlerCache(command, new MessageRowDataAccessor(), KeyChoice.DefaultKey);
                foreach (var tableData in data?.TableData ?? Enumerable.Empty<MessageTableData>())
                {
                    // A table the local model doesn't know is skipped, and so is a row that
                    // ApplyRow reports as not applied; neither counts for the change set or
                    // tableName.
                    var table = ctx.Model.GetTableFromServerName(tableData.TableName);
                    if (table == null || !ApplyRow(cache.GetHandler(table), message.MessageType, tableData.RowData))
                        continue;
                    dataChangeSet?.AddTable(table);
                    lastTable = table.TableName;
                    // Rows of the custom field, enumeration or relation tables change the model
                    // itself, so a reload is needed.
                    reloadMetaModel |= table.RowType == typeof(CustomField) || table.RowType == typeof(CustomEnumeration) || table.RowType == typeof(CustomRelation);
                }

                // The status is read through the same command, so INITREQUIRED compares against
                // the value stored in this transaction.
                var status = NextInitializeStatus(message.MessageType, ReadInitializeStatus(ctx, command));
                if (status.HasValue)
                    SetInitializeStatus(ctx, command, status.Value);
                // A message that answers one of this device's transition rows takes that row out
                // of the queue.
                if (message.ClientRelatedMessageId.HasValue)
                    RemoveTransitionRow(ctx, command, message.ClientRelatedMessageId.Value);
                // The receipt is stored in the same transaction as the changes. Upserting by
                // MessageId leaves a single receipt when the same message comes twice.
                ctx.CreateDbRowHandler<MessageInReceipt>(command).UpsertRow(new MessageInReceipt { MessageId = message.ServerMessageId });
            });

            if (reloadMetaModel)
                ReloadMetaModel();
            tableName = lastTable;
        }

        public IEnumerable<long> GetMessageInReceipts()
        {
            return GetDataContext().GetTable<MessageInReceipt>().ToArray().Select(x => x.MessageId).ToArray();
        }

        public void ClearMessageInReceipts(IEnumerable<long> receivedMessageIds)
        {
            var ctx = GetDataContext();
            ctx.ExecuteInTransaction(command =>
            {
                var handler = ctx.CreateDbRowHandler<MessageInReceipt>(command);
                foreach (var id in receivedMessageIds)
                    handler.DeleteRow(new MessageInReceipt { MessageId = id });
            });
        }

        /// <summary>
        /// The refused rows keep the server's answer and wait to be mended and sent again.
        /// </summary>
        public void HandleFailedMessages(IEnumerable<long> sentMessageIds, Exception ex)
        {
            Logger?.Error("Messages {0} were refused: {1}", string.Join(", ", sentMessageIds), ex.Message);
            UpdateTransitionRows(sentMessageIds, row =>
            {
                // A failed row holds back its whole transition in GetMessagesOutGrouped and makes
                // HasFailingMessagesOutAsync true.
                row.SyncState = SyncState.Failed;
                row.ErrorMessage = ex.Message;
            });
        }

        /// <summary>
        /// Failed rows count as pending, so SyncService keeps Required_AfterMessagesSent while any
        /// remain. Sent rows are not counted.
        /// </summary>
        public Task<bool> HasPendingMessagesOutAsync()
        {
            return Task.Run(() => GetDataContext().GetTable<TransitionRow>().ToArray()
                .Any(x => x.SyncState == SyncState.Unsent || x.SyncState == SyncState.Failed));
        }

        public Task<bool> HasFailingMessagesOutAsync()
        {
            // The table is read on a thread-pool thread through Task.Run.
            return Task.Run(() => GetDataContext().GetTable<TransitionRow>().ToArray().Any(x => x.SyncState == SyncState.Failed));
        }

        public void PrepareFailedMessagesOutForResend()
        {
            // The ids are materialized with ToArray before UpdateTransitionRows opens its
            // transaction; PrepareForResend decides what each row becomes.
            var failed = GetDataContext().GetTable<TransitionRow>().ToArray().Where(x => x.SyncState == SyncState.Failed).Select(x => x.RowId);
            UpdateTransitionRows(failed.ToArray(), row => row.PrepareForResend());
        }

        /// <summary>
        /// Returns whether the row was applied. INSERT and UPDATE both upsert and always count;
        /// DELETE counts only when Delete reports true; any other message type applies nothing.
        /// </summary>
        static bool ApplyRow(DbRowHandler handler, MessageType messageType, MessageRowData rowData)
        {
            switch (messageType)
            {
                case MessageType.INSERT:
                case MessageType.UPDATE:
                    handler.Upsert(rowData);
                    return true;
                case MessageType.DELETE:
                    return handler.Delete(rowData);
                default:
                    return false;
            }
        }

        /// <summary>
        /// The status a server message moves the client to, as WelriVio.Data's InitializeStatus orders them;
        /// null leaves it as it is.
        /// </summary>
        static InitializeStatus? NextInitializeStatus(MessageType messageType, InitializeStatus status)
        {
            switch (messageType)
            {
                case MessageType.INITSTARTED:
                    return InitializeStatus.InProgressSystem;
                case MessageType.INITDATA:
                    return InitializeStatus.InProgressData;
                case MessageType.INITENDED:
                    return InitializeStatus.Initialized;
                case MessageType.INITFAILED:
                    return InitializeStatus.Required;
                case MessageType.INITREQUIRED:
                    // Before initialization ends (a status below Initialized) the client needs a
                    // full initialization. An initialized client instead moves to
                    // Initialized_WithInitRequired, which SyncService reports as
                    // ReinitializeRecommended.
                    return status < InitializeStatus.Initialized ? InitializeStatus.Required : InitializeStatus.Initialized_WithInitRequired;
                default:
                    return null;
            }
        }

        /// <summary>
        /// With no database_info row this gives the enum's default value, not Unknown as
        /// GetInitializeStatus does.
        /// </summary>
        static InitializeStatus ReadInitializeStatus(DataContext ctx, DbCommand command)
        {
            return ctx.CreateDbRowHandler<DatabaseInfo>(command).SelectAll().Select(x => x.InitializeStatus).FirstOrDefault();
        }

        static void SetInitializeStatus(DataContext ctx, DbCommand command, InitializeStatus status)
        {
            // Every database_info row gets the status; when the table is empty, nothing is
            // written.
            var handler = ctx.CreateDbRowHandler<DatabaseInfo>(command);
            // The rows are read into an array before the first update.
            foreach (var info in handler.SelectAll().ToArray())
            {
                info.InitializeStatus = status;
                handler.UpdateRow(info);
            }
        }

        /// <summary>
        /// The server has taken the row: it leaves the queue, and its transition with its last row.
        /// </summary>
        static void RemoveTransitionRow(DataContext ctx, DbCommand command, long rowId)
        {
            var handler = ctx.CreateDbRowHandler<TransitionRow>(command);
            // SelectRow fills this row, so its TransitionId is known below.
            var row = new TransitionRow { RowId = rowId };
            if (!handler.SelectRow(row))
                return;

            // The row's fields are deleted before the row itself.
            var fieldHandler = ctx.CreateDbRowHandler<TransitionRowField>(command);
            foreach (var field in ctx.GetTable<TransitionRowField>().ToArray().Where(x => x.TransitionRowId == rowId))
                fieldHandler.DeleteRow(field);
            handler.DeleteRow(row);
            // The removed row is excluded by id, so the check holds whether or not the read sees
            // the delete. Example: a transition with rows 7 and 8; answering 7 keeps the
            // transition, and answering 8 afterwards removes it.
            if (!ctx.GetTable<TransitionRow>().ToArray().Any(x => x.TransitionId == row.TransitionId && x.RowId != rowId))
                ctx.CreateDbRowHandler<Transition>(command).DeleteRow(new Transition { TransitionId = row.TransitionId });
        }

        /// <summary>
        /// Loads the row for each id, applies update and writes the row back, all in one
        /// ExecuteInTransaction call; ids with no stored row are skipped.
        /// </summary>
        void UpdateTransitionRows(IEnumerable<long> rowIds, Action<TransitionRow> update)
        {
            var ctx = GetDataContext();
            ctx.ExecuteInTransaction(command =>
            {
                var handler = ctx.CreateDbRowHandler<TransitionRow>(command);
                foreach (var id in rowIds)
                {
                    var row = new TransitionRow { RowId = id };
                    if (handler.SelectRow(row))
                    {
                        update(row);
                        handler.UpdateRow(row);
                    }
                }
            });
        }

        /// <summary>
        /// Enumeration values go out by their server names.
        /// </summary>
        static MessageOut CreateMessageOut(IMetaModel model, TransitionRow row, IEnumerable<TransitionRowField> fields)
        {
            // When the model doesn't know the table name, table is null and every value goes out
            // as stored.
            var table = model.GetTable(row.TableName);
            var values = new Dictionary<string, object>();
            foreach (var field in fields)
            {
                // NewValue holds the field's serialized new value.
                var value = BinarySerializerHelper.ByteArrayToObject(field.NewValue);
                var member = table?.DataMembers.FirstOrDefault(x => x.ColumnName == field.FieldName);
                if (value is Enum && member?.Enumeration != null)
                    value = member.Enumeration.ServerValue(value);
                // A repeated field name keeps its last value.
                values[field.FieldName] = value;
            }

            return new MessageOut
            {
                ClientMessageId = row.RowId,
                MessageType = ToMessageType(row.Operation),
                Failing = row.SyncState == SyncState.Failed,
                FailingReason = row.ErrorMessage,
                Data = new MessageTableData { TableName = row.TableName, RowData = new MessageRowData { Data = values } }
            };
        }

        /// <summary>
        /// Operations other than Insert, Delete and Update go out as PERFORM.
        /// </summary>
        static MessageType ToMessageType(OperationType operation)
        {
            switch (operation)
            {
                case OperationType.Insert:
                    return MessageType.INSERT;
                case OperationType.Delete:
                    return MessageType.DELETE;
                case OperationType.Update:
                    return MessageType.UPDATE;
                default:
                    return MessageType.PERFORM;
            }
        }
    }
}
