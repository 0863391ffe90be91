/*
 * Declares the server transport for transaction sync. It requests initialization, downloads and
 * uploads message batches bounded by a chunk size in kilobytes, fetches metadata blobs, and
 * reports availability, a broken reason and a sync-now failure flag.
 */
using WelriVio.AppData.Messages;
using WelriVio.Metadata;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelriVio.Services.Transactions
{
    public interface ITransactionSyncCommsProvider
    {
        Task RequestInitialization();
        /// <summary>
        /// Takes the ids of messages already received, plus the size limit and an initialization
        /// flag.
        /// </summary>
        Task<IReadOnlyList<MessageIn>> GetMessages(IEnumerable<long> receivedMessageIds, int maxDataChunkSizeKb, bool isInitializing = false);
        Task SendMessages(IEnumerable<MessageOut> messages, int maxDataChunkSizeKb);
        Task<bool> IsAvailable();
        Task<MetadataBlob> GetMetadata();
        Task<MetadataBlob> GetClientMetadata(string name);
        Task<MetadataBlob> GetNavigatorEntries();

        BrokenReason? BrokenReason { get; }
        bool IsSyncNowFailed { get; set; }
    }
}
