using WelriVio.Data;
using WelriVio.Data.Sync;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WelriVio.Services.Sync
{
    /// <summary>
    /// IDataChangeResponseInterface
    /// </summary>
    public interface ISyncCommsProvider
    {
        /// <summary>
        /// Sends a message to the server to let it know we need to start a new sync - called only when we need to start a completely new sync
        /// Server will reset this user so no history will be returned in the next sync
        /// </summary>
        /// <returns></returns>
        Task RequestInitialization();

        /// <summary>
        /// Gets any messages since the latest message id that this client knows about (includes both sending and receiving clients) - or all messages if this is a first time sync
        /// </summary>
        /// <param name="receivedMessageIds"></param>
        /// <param name="isInitializing"></param>
        /// <returns></returns>
        Task<IEnumerable<MessageIn>> GetMessages(IEnumerable<long> receivedMessageIds, bool isInitializing = false);
        
        /// <summary>
        /// Sends messages that have been created locally since the last sync to the server
        /// </summary>
        /// <param name="messages"></param>
        /// <returns></returns>
        Task SendMessages(IEnumerable<MessageOut> messages);

        /// <summary>
        /// Checks if this sync connection is currently available
        /// </summary>
        /// <returns></returns>
        Task<bool> IsAvailable();
    }

    /// <summary>
    /// IDataChangeStorageInterface
    /// </summary>
    public interface ISyncDataHandler
    {
        /// <summary>
        /// Gets the current status of this client
        /// </summary>
        InitializeStatus GetInitializeStatus();

        /// <summary>
        /// Updates the status of this client - and stores any relevant server and user details that are received in the sync (if the status says new user then this is stored)
        /// </summary>
        void UpdateInitializeStatus(InitializeStatus initStatus);
        
        /// <summary>
        /// Gets messages that need to be sent to the server - the messages are grouped by the reference, with groups in the order imposed by the oldest message in the group, the the messages in each group are in their original order
        /// This allows messages that need action from the server to be ordered together
        /// </summary>
        /// <returns></returns>
        IEnumerable<IEnumerable<MessageOut>> GetMessagesOutGrouped();

        /// <summary>
        /// Gets all local messages that need to be sent to the server - performs no grouping
        /// </summary>
        /// <returns></returns>
        IEnumerable<MessageOut> GetMessagesOut();

        /// <summary>
        /// Stores a set of messages which have been sent to the server successfully
        /// </summary>
        /// <param name="sentMessages"></param>
        void SetMessagesSent(IEnumerable<MessageOut> sentMessages);

        /// <summary>
        /// Processes a message received from the server, adding its changes to the given change set
        /// </summary>
        /// <param name="message"></param>
        /// <param name="dataChangeSet"></param>
        /// <param name="tableName"></param>
        void ProcessMessageIn(MessageIn message, DataChangeSet dataChangeSet, out string tableName);

        /// <summary>
        /// Gets the current list of messages that have been received during this sync
        /// </summary>
        /// <returns></returns>
        IEnumerable<long> GetMessageInReceipts();

        /// <summary>
        /// Clears the list of messages that have been received during this sync - this is done as the messages that have been saved to local storage can then be confirmed
        /// </summary>
        /// <param name="receivedMessageIds"></param>
        void ClearMessageInReceipts(IEnumerable<long> receivedMessageIds);
        
        /// <summary>
        /// Handles failed messages by logging them - and if the failed message is a CREATE message for an entity that has been locally delete then this logs it as a possible delete that was missed
        /// so that the record we have has the correct value
        /// </summary>
        /// <param name="sentMessageIds"></param>
        /// <param name="ex"></param>
        void HandleFailedMessages(IEnumerable<long> sentMessageIds, Exception ex);
        
        /// <summary>
        /// Checks if there are any messages that have been created locally and are not being sent at the moment - includes both failed and messages that haven't been sent yet
        /// </summary>
        /// <returns></returns>
        Task<bool> HasPendingMessagesOutAsync();

        /// <summary>
        /// Checks if there are any messages that were failing to be sent - used when initializing to check if the initialize is required based on failed message downloads
        /// </summary>
        /// <returns></returns>
        Task<bool> HasFailingMessagesOutAsync();

        /// <summary>
        /// Clears the failure count on local messages ready to be sent again - used at the start of an initialize if failed messages were detected
        /// </summary>
        void PrepareFailedMessagesOutForResend();
    }
}
