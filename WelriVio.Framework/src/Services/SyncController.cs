/*
 * Asks every sync service the resolver can supply to synchronize. Transaction sync is always
 * attempted, while document and media sync run only when attachments are included. When retry is
 * requested, failing transactions are retried and awaited first, before any sync request is made.
 */
namespace WelriVio.Framework.Services
{
    using WelriVio.Services.Attachments;
    using WelriVio.Services.Attachments.Documents;
    using WelriVio.Services.Attachments.Media;
    using WelriVio.Services.Sync;
    using WelriVio.Services.Transactions;
    using WelriVio.Utility;

    internal class SyncController : ISyncController
    {
        private readonly IResolver _resolver;
        private readonly ITransactionSyncDataHandler _transactionSyncDataHandler;

        public SyncController(IResolver resolver, ITransactionSyncDataHandler transactionSyncDataHandler)
        {
            _resolver = resolver;
            _transactionSyncDataHandler = transactionSyncDataHandler;
        }

        /// <summary>
        /// Transactions only, with no retry of failed transactions.
        /// </summary>
        public void RequestSync()
        {
            RequestSync(false, false);
        }

        /// <summary>
        /// Nothing awaits this async void method, and an exception from the retry step is not
        /// caught here.
        /// </summary>
        public async void RequestSync(bool includeAttachments, bool retryFailed)
        {
            if (retryFailed)
            {
                await _transactionSyncDataHandler.RetryFailingTransactions();
            }

            // A service the resolver cannot supply is skipped silently.
            if (_resolver.TryResolve(out ITransactionSyncService transactionSyncService))
            {
                transactionSyncService.RequestSync();
            }

            if (includeAttachments)
            {
                if (_resolver.TryResolve(out IDocumentSyncService documentSyncService))
                {
                    documentSyncService.RequestSync();
                }

                if (_resolver.TryResolve(out IMediaSyncService mediaSyncService))
                {
                    mediaSyncService.RequestSync();
                }
            }
        }
    }
}
