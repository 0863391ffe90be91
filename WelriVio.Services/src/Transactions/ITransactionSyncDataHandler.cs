using WelriVio.AppData.Messages;
using WelriVio.Data;
using WelriVio.Data.Sync;
using WelriVio.Metadata;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MessageIn = WelriVio.AppData.Messages.MessageIn;
using MessageOut = WelriVio.AppData.Messages.MessageOut;

namespace WelriVio.Services.Transactions
{
    /// <summary>
    /// The local storage side of the transaction sync.
    /// </summary>
    public interface ITransactionSyncDataHandler
    {
        InitializeStatus GetInitializeStatus();
        void UpdateInitializeStatus(InitializeStatus initStatus);
        bool HasUnsentMessages();
        TransactionSyncParams GetSyncParams();
        Task<MetadataDifference> UpdateMetadata(MetadataBlob metadata, Func<string, Task<MetadataBlob>> getClientMetadata, MetadataBlob navigatorEntries);

        /// <summary>
        /// failingMessages tells whether messages that failed before are still waiting.
        /// </summary>
        IReadOnlyList<MessageOut> GetMessagesOut(SyncUploadType uploadType, out bool failingMessages);
        void SetMessagesSent(IEnumerable<MessageOut> sentMessages);

        /// <summary>
        /// Returns true when the failure was recorded against the messages.
        /// </summary>
        Task<bool> HandleFailedMessages(long[] sentMessageIds, Exception ex);
        IEnumerable<long> GetMessageInReceipts();
        void ClearMessageInReceipts(IEnumerable<long> receivedMessageIds);
        void ProcessMessageIn(MessageIn message, DataChangeSet dataChangeSet, bool isInitializing);
        Task RetryFailingTransactions();
    }
}
