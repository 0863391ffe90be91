/*
 * Base type for messages received from the server. Create maps each MessageType to a concrete
 * subclass, and DoNothingMessageIn covers any type it does not list. Execute runs inside one
 * database transaction. A message that belongs to a transaction (non-zero TransactionId) and is
 * not TRANENDED is stored in fnd$message_in; any other message is run now. Both paths write a
 * receipt. Running a message means finding the client transition row it answers, calling the
 * subclass's OnExecute, and then marking that row sent. A transition is deleted once all of its
 * rows are sent. Message data is decoded as plain JSON or as base64 gzip JSON.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using WelriVio.AppData.KeyMapping;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Data.Transitions;
using WelriVio.Database;
using WelriVio.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlMyDbCommand = WelriVio.Database.DbCommand;
using MessageType = WelriVio.Data.Sync.MessageType;
using IClientKeysMapper = WelriVio.AppData.KeyMapping.IClientKeysMapper;
using ClientKeysMap = WelriVio.Data.Transitions.ClientKeysMap;

namespace WelriVio.AppData.Messages
{
    public abstract class MessageIn
    {
        protected abstract void OnExecute(FwDataContext ctx, SqlMyDbCommand command, IClientKeysMapper clientKeysMapper, ILogger logger, DataChangeSet dataChangeSet, TransitionRow transitionRow, bool isInitializing);

        public MessageType MessageType { get; }

        public long ServerMessageId
        {
            get;
            set;
        }

        public long? ClientRelatedMessageId
        {
            get;
            set;
        }
        
        public string MessageData
        {
            get;
            set;
        }

        public long TransactionId
        {
            get;
            set;
        }

        public string DebugString => $"{ServerMessageId} - {MessageType}";

        // ***
        // *** Factory methods
        // ***

        public static MessageIn Create(MessageType messageType)
        {
            // All six init-related types share InitMessageIn, which keeps the type to choose its
            // behavior; INSERT, UPDATE and DELETE likewise share DataChangeMessageIn.
            switch (messageType)
            {                        
                case MessageType.INITSTARTED:
                case MessageType.INITDATA:
                case MessageType.INITENDED:
                case MessageType.INITFAILED:
                case MessageType.INITREQUIRED:
                case MessageType.METADATA_REFRESHED:
                    return new InitMessageIn(messageType);

                case MessageType.PRIMARY_KEY_UPDATE:
                    return new PrimaryKeyUpdateMessageIn();

                case MessageType.TRANENDED:
                    return new TransEndedMessageIn();

                case MessageType.INSERT:
                case MessageType.UPDATE:
                case MessageType.DELETE:
                    return new DataChangeMessageIn(messageType);

                case MessageType.OTHER:
                    return new ResponseMessageIn();
                    
                default:;
                    return new DoNothingMessageIn(messageType);
            }
        }

        protected MessageIn(MessageType messageType)
        {
            MessageType = messageType;
        }
        
        public virtual void Execute(FwDataContext ctx, IClientKeysMapper clientKeysMapper, ILogger logger, DataChangeSet dataChangeSet, bool isInitializing)
        {
            ctx.ExecuteInTransaction(command =>
            {
                // TransactionId 0 means the message stands alone; TRANENDED runs even inside a
                // transaction.
                if (TransactionId == 0 || MessageType == MessageType.TRANENDED)
                {
                    Execute(ctx, command, clientKeysMapper, logger, dataChangeSet, isInitializing);
                }
                else
                {
                    SaveMessageIn(ctx, command);
                }
                // The receipt is written for every message, run or stored, in the same transaction
                // as that work, so both commit or roll back together.
                InsertMessageInReceipt(ctx, command, ServerMessageId);
            });
        }

        /// <summary>
        /// Runs the message now. When ClientRelatedMessageId is set, it loads that transition row,
        /// and a row that is not found is treated as no row. After OnExecute, the row is passed to
        /// TransitionRowSent only if it was found.
        /// </summary>
        protected internal void Execute(FwDataContext ctx, SqlMyDbCommand command, IClientKeysMapper clientKeysMapper, ILogger logger, DataChangeSet dataChangeSet, bool isInitializing)
        {
            IDbRowHandler<TransitionRow> transitionRowHandler = null;
            TransitionRow transitionRow = null;

            if (ClientRelatedMessageId != null)
            {
                transitionRowHandler = ctx.CreateDbRowHandler<TransitionRow>(command);
                transitionRow = new TransitionRow { RowId = (long)ClientRelatedMessageId };
                if (!transitionRowHandler.SelectRow(transitionRow))
                {
                    // Message wasn't found; tolerate it.
                    transitionRow = null;
                }
            }

            OnExecute(ctx, command, clientKeysMapper, logger, dataChangeSet, transitionRow, isInitializing);

            if (transitionRow != null)
            {
                TransitionRowSent(ctx, clientKeysMapper, transitionRowHandler, transitionRow);
            }
        }

        /// <summary>
        /// Copies each field of the message into one fnd$message_in row so it can be run later.
        /// </summary>
        private void SaveMessageIn(FwDataContext ctx, SqlMyDbCommand command)
        {
            var messageInRow = new MessageInRow();
            messageInRow.ServerMessageId = ServerMessageId;
            messageInRow.ClientRelatedMessageId = ClientRelatedMessageId;
            messageInRow.MessageType = MessageType;
            messageInRow.Message = MessageData;
            messageInRow.TransactionId = TransactionId;

            var handler = ctx.CreateDbRowHandler<MessageInRow>(command);
            handler.InsertRow(messageInRow);
        }

        protected void InsertMessageInReceipt(FwDataContext ctx, SqlMyDbCommand command, long serverMessageId)
        {
            var handler = ctx.CreateDbRowHandler<global::WelriVio.Data.Sync.MessageInReceipt>(command);
            handler.InsertRow(new global::WelriVio.Data.Sync.MessageInReceipt { MessageId = serverMessageId });
        }

        /// <summary>
        /// Marks the row sent and saves it. For an insert, it then drops the key mapping built from
        /// the row's changes; this must come before those changes are deleted below. If any row of
        /// the same transition is still unsent, it stops there. Otherwise it deletes each row's
        /// field changes, then the row, then the transition itself. Example: with three rows, the
        /// second one sent returns early, and the third one sent removes all three.
        /// </summary>
        public static void TransitionRowSent(FwDataContext ctx, IClientKeysMapper keyMapper, IDbRowHandler<TransitionRow> handler, TransitionRow transitionRow)
        {
            transitionRow.SyncState = SyncState.Sent;
            handler.UpdateRow(transitionRow);
            
            if (transitionRow.Operation == OperationType.Insert)
            {
                UnregisterKeyMapping(ctx, handler.Command, keyMapper, transitionRow);
            }

            var transitionRows = ctx.TransitionRows.Where(x => x.TransitionId == transitionRow.TransitionId).ToArray();
            if (transitionRows.Any(x => x.SyncState != SyncState.Sent))
            {
                return;
            }

            var changeHandler = ctx.CreateDbRowHandler<TransitionRowField>(handler.Command);
            foreach (var tRow in transitionRows)
            {
                foreach (var field in ctx.TransitionChanges.Where(x => x.TransitionRowId == tRow.RowId))
                {
                    changeHandler.DeleteRow(field);
                }

                handler.DeleteRow(tRow);
            }

            ctx.CreateDbRowHandler<Transition>(handler.Command).DeleteRow(new Transition { TransitionId = transitionRow.TransitionId });
        }

        /// <summary>
        /// Builds the row's primary key from its recorded field changes; nothing happens if the
        /// table is not in the model or no key can be built.
        /// </summary>
        private static void UnregisterKeyMapping(FwDataContext ctx, SqlMyDbCommand command, IClientKeysMapper keyMapper, TransitionRow transitionRow)
        {
            var table = ctx.Model.GetTable(transitionRow.TableName);
            if (table != null)
            {
                var changes = ctx.TransitionChanges.Where(x => x.TransitionRowId == transitionRow.RowId).ToArray();
                var key = ObjPrimaryKey.FromTransitionChanges(table, changes);
                if (key != null)
                {
                    UnregisterKeyMapping(ctx, command, keyMapper, key);
                }
            }
        }

        /// <summary>
        /// Matches ClientKeysMap rows for the key's table whose client or server key string equals
        /// the key's separated values. It removes them both from the database and from the
        /// in-memory mapper, if one is given. If nothing matches, it does nothing.
        /// </summary>
        protected static void UnregisterKeyMapping(FwDataContext ctx, SqlMyDbCommand command, IClientKeysMapper keyMapper, ObjPrimaryKey key)
        {
            var keys = key.ToKeySeparatedValues();
            var keyMaps = ctx.ClientKeysMap.Where(x => (x.TableName == key.Table.TableName) && ((x.ClientKeys == keys) || (x.ServerKeys == keys))).ToArray();
            if (keyMaps.Length > 0)
            {
                ctx.CreateDbRowHandler<ClientKeysMap>(command).DeleteAll(keyMaps);
                keyMapper?.UnregisterKeys(keyMaps);
            }
        }

        /// <summary>
        /// Returns null for null or empty data. Text starting with "{" is parsed directly. Anything
        /// else, even JSON with leading whitespace, is read as base64 of gzip-compressed UTF-8
        /// JSON, so invalid base64 throws FormatException.
        /// </summary>
        protected JObject ReadDataAsJson()
        {
            if (string.IsNullOrEmpty(MessageData))
            {
                return null;
            }

            JObject json;
            if (MessageData.StartsWith("{"))
            {
                using (StringReader sr = new StringReader(MessageData))
                {
                    json = ReadJson(sr);
                }
            }
            else
            {
                return ReadBase64CompressedTextAsJson(MessageData);
            }
            return json;
        }

        private static JObject ReadBase64CompressedTextAsJson(string messageText)
        {
            using (var inStream = new MemoryStream(Convert.FromBase64String(messageText)))
            using (var gzip = new GZipStream(inStream, CompressionMode.Decompress))
            using (var tr = new StreamReader(gzip, Encoding.UTF8))
            {
                return ReadJson(tr);
            }
        }

        private static JObject ReadJson(TextReader tr)
        {
            var jr = new JsonTextReader(tr);
            
            // Without this setting, the JSON deserializer will convert string values with a certain format
            // to DateTime values. This is not desirable because on round-trip from client to server and back
            // the format may be changed, and then subsequent processing of the message fails.
            jr.DateParseHandling = DateParseHandling.None;

            // Input nested deeper than 128 levels makes deserialization throw.
            var serializer = JsonSerializer.CreateDefault(new JsonSerializerSettings
            {
                MaxDepth = 128
            });
            return serializer.Deserialize<JObject>(jr);
        }

        // ***
        // *** Utilities
        // ***

        protected IgnoreMessageIn CreateIgnoreMessageInRow(MessageTableData data)
        {
            // GetRowValue converts these names to server attribute names. An IgnoreMessageIn is
            // built only when both values are non-empty and the table is not one of the two
            // listed; otherwise the result is null.
            var objKey = data.GetRowValue(@"ObjKey");
            var objVersion = data.GetRowValue(@"ObjVersion");
            if (!string.IsNullOrEmpty(objKey) && !string.IsNullOrEmpty(objVersion))
            {
                if ((data.TableName == @"fnd$media_library") || (data.TableName == @"fnd$doc_reference_object"))
                {
                    return null;
                }

                return new IgnoreMessageIn
                {
                    TableName = data.TableName,
                    ObjKey = objKey,
                    ObjVersion = objVersion,
                };
            }
            return null;
        }
    }
}
