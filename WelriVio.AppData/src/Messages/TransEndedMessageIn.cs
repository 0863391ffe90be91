using WelriVio.AppData.KeyMapping;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Data.Sync;
using WelriVio.Database;
using WelriVio.Utility;
using System;
using System.Linq;
using Transitions = WelriVio.Data.Transitions;
using MessageType = WelriVio.Data.Sync.MessageType;


namespace WelriVio.AppData.Messages
{
    /// <summary>
    /// Class for message TRANEDED
    /// </summary>
    internal sealed class TransEndedMessageIn : MessageIn
    {
        #region Constructors

        /// <summary>
        /// Sets the message type.
        /// </summary>
        public TransEndedMessageIn() : base(MessageType.TRANENDED)
        {
        }
        #endregion

        /// <summary>
        /// Upon receiving the transended we have to execute (apply) all the preceding responses for the same transaction id that we stored in the client
        /// </summary>
        /// <param Name="ctx">FW Data Context</param>
        /// <param Name="clientKeysMapper">Client Key mapper</param>
        /// <param Name="logger">Logger</param>
        /// <param Name="dataChangeSet">DataChangeSet to use</param>
        /// <param Name="isInitializing">If we are initializing this client</param>
        public override void Execute(FwDataContext ctx, IClientKeysMapper clientKeysMapper, ILogger logger,
                                     DataChangeSet dataChangeSet, bool isInitializing)
        {
            // cnt and total only feed the progress trace; the loop ends when no row is left, not
            // when cnt reaches total.
            var cnt = 0;
            var total = ctx.MessageIn.Count(x => x.TransactionId == TransactionId);
            while (true)
            {
                // The query runs again each pass because each processed row is deleted, so the
                // lowest remaining RowId is always next and replay keeps storage order. If a row
                // is never deleted, the loop does not end.
                var row = ctx.MessageIn.OrderBy(x => x.RowId).Where(x => x.TransactionId == TransactionId).FirstOrDefault();
                if (row == null)
                {
                    break;
                }

                cnt++;

                // Messages stored during replay are counted here but not in total, so cnt can
                // exceed total.
                Logger.Current.Trace("Processing saved messages ({0}/{1})", cnt.ToString(), total.ToString());

                ProcessMessage(ctx, clientKeysMapper, logger, dataChangeSet, row, isInitializing);
            }

            // Runs only after every stored message for this transaction has been replayed.
            base.Execute(ctx, clientKeysMapper, logger, dataChangeSet, isInitializing);
        }

        /// <summary>
        /// Processes a message row as a message in the specified context.
        /// Removes the message from the db and executes the operation.
        /// </summary>
        /// <param Name="ctx">FW Data Context</param>
        /// <param Name="clientKeysMapper">Client Key mapper</param>
        /// <param Name="logger">Logger</param>
        /// <param Name="dataChangeSet">DataChangeSet to use</param>
        /// <param Name="row">Db Row to process</param>
        /// <param Name="isInitializing">If we are initializing this client</param>
        private static void ProcessMessage(FwDataContext ctx, IClientKeysMapper clientKeysMapper, ILogger logger, DataChangeSet dataChangeSet, MessageInRow row, bool isInitializing)

        {
            // With no DatabaseInfos row this is the enum default, which counts as before
            // InitializedWaitingForId.
            var status = ctx.DatabaseInfos.Select(x => x.InitializeStatus).FirstOrDefault();

            // Until this status is reached, the message is processed in the same transaction.
            bool processInSameTransaction = status < InitializeStatus.InitializedWaitingForId;

            // The message is rebuilt from the stored fields so it runs as if it had just arrived.
            var msg = Create(row.MessageType);
            msg.ServerMessageId = row.ServerMessageId;
            msg.ClientRelatedMessageId = row.ClientRelatedMessageId;
            msg.MessageData = row.Message;
            msg.TransactionId = row.TransactionId;

            var ownTransaction = msg as DataChangeMessageIn;
            if (!processInSameTransaction && ownTransaction != null)
            {
                // The row is deleted and committed first, so a failure in the message's own
                // transaction does not replay it again in this loop.
                ctx.ExecuteInTransaction(command => ctx.CreateDbRowHandler<MessageInRow>(command).DeleteRow(row));
                ownTransaction.ExecuteInOwnTransaction(ctx, clientKeysMapper, logger, dataChangeSet, isInitializing);
            }
            else
            {
                // Remove row and update data should be in the same transaction to ensure that transaction can continue if data update fails
                ctx.ExecuteInTransaction(command =>
                {
                    // Deleting inside the same transaction means a failed update rolls the
                    // deletion back too, keeping the row stored.
                    ctx.CreateDbRowHandler<MessageInRow>(command).DeleteRow(row);
                    msg.Execute(ctx, command, clientKeysMapper, logger, dataChangeSet, isInitializing);
                });
            }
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
        protected override void OnExecute(FwDataContext ctx, DbCommand command, IClientKeysMapper clientKeysMapper, ILogger logger, DataChangeSet dataChangeSet, Transitions.TransitionRow transitionRow, bool isInitializing)
        {
            // NOP.
        }
    }
}
