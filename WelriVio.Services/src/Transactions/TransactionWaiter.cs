using WelriVio.AppData;
using WelriVio.AppData.Model;
using WelriVio.AppData.Online;
using WelriVio.Data.Transitions;
using WelriVio.Utility;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TransitionSyncState = WelriVio.Data.Transitions.SyncState;

namespace WelriVio.Services.Transactions
{
    /// <summary>
    /// Waits for pending transactions to complete with a given transaction group.
    /// </summary>
    public sealed class TransactionWaiter : DataAccessor<FwDataContext>, ITransactionWaiter, IDisposable
    {
        private readonly ITransactionSyncService _transactionSyncService;
        private readonly ITransactionSyncCommsProvider _comms;
        private readonly CancellationTokenSource _disposeToken;


        /// <summary>
        /// Creates a new <see cref="TransactionWaiter"/> instance.
        /// </summary>
        /// <param name="transactionSyncService">The transaction sync service instance.</param>
        /// <param name="comms">The communications provider.</param>
        /// <param name="db">Data context provider</param>
        /// <param name="logger">Logger</param>
        /// <param name="perfLogger">Performance logger</param>
        public TransactionWaiter(ITransactionSyncService transactionSyncService, ITransactionSyncCommsProvider comms,
            IDataContextProvider db, ILogger logger, IPerfLogger perfLogger)
            :base(db, logger, perfLogger)
        {
            if (transactionSyncService == null)
                throw new ArgumentNullException(nameof(transactionSyncService));
            if (comms == null)
                throw new ArgumentNullException(nameof(comms));
            _transactionSyncService = transactionSyncService;
            _comms = comms;
            _disposeToken = new CancellationTokenSource();
        }

        /// <summary>
        /// Returns null while unsent transactions remain and none of them has failed, meaning the
        /// caller must keep waiting. Returns Failed if any unsent one failed, and Succeeded when
        /// nothing unsent matches.
        /// </summary>
        async Task<TransactionWaitResult?> CheckForWaitingTransactions(string transactionGroup)
        {
            return await WithDataContextAsync<TransactionWaitResult?>(ctx =>
            {
                var trans = ctx.TransitionRows.Where(x => x.SyncState != TransitionSyncState.Sent);
                // A null or empty group matches transactions of every group.
                if (!string.IsNullOrEmpty(transactionGroup))
                    trans = trans.Where(x => x.TransactionGroup == transactionGroup);
                if (trans.Any())
                {
                    // Have pending
                    if (!trans.Any(x => x.SyncState == TransitionSyncState.Failed))
                        return null; // Need to wait for transactions
                    return TransactionWaitResult.Failed; // Error with transactions
                }
                return TransactionWaitResult.Succceeded; // No pending transactions match the criteria

            }, "CheckForWaitingTransactions");
        }

        /// <param name="timeout">Timeout to wait.</param>
        /// <inheritdoc />
        public async Task<TransactionWaitResult> WaitForTransactionsToSend(string transactionGroup, TimeSpan timeout)
        {
            // Checked before touching comms, so an already settled group returns without an
            // availability check or a sync request.
            var immediateResult = await CheckForWaitingTransactions(transactionGroup).ConfigureAwait(false);
            if (immediateResult != null)
                return immediateResult.Value;

            if (!await _comms.IsAvailable().ConfigureAwait(false))
                return TransactionWaitResult.Unavailable;

            // Linked to the dispose token, so disposing the waiter also cancels the delay and the
            // sync wait of every call in progress.
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(_disposeToken.Token))
            {
                // Constructing this hooks the sync event and requests a sync at once.
                var waitForSyncTask = new WaitForSyncTask(this, _transactionSyncService, _comms, transactionGroup, cts.Token);
                // This Task will complete after the given timeout
                var timeoutTask = Task.Delay(timeout, cts.Token);
                // Wait for _either_ the sync we just triggered to complete, or the timeout to elapse
                var winningTask = await Task.WhenAny(waitForSyncTask.Task, timeoutTask).ConfigureAwait(false);
                // On timeout the token is cancelled, which ends the sync wait as TimedOut and
                // unhooks its handler. The database is then read again, because the transactions
                // may have settled just as the time ran out.
                if (winningTask == timeoutTask)
                {
                    // Timeout elapsed
                    cts.Cancel();
                    immediateResult = await CheckForWaitingTransactions(transactionGroup).ConfigureAwait(false);
                    if (immediateResult != null)
                        return immediateResult.Value;  // Not fiding transactions that need waiting.
                    return TransactionWaitResult.TimedOut;
                }
                // The sync wait already holds its result, so this cancel only releases the delay
                // and the registration. The late TimedOut from OnCancel is ignored by
                // TrySetResult.
                cts.Cancel();
                // Task transaction sync completed
                return waitForSyncTask.Task.Result;
            }
        }

        /// <summary>
        /// Cancelling here reaches every linked token, ending all waits in progress.
        /// </summary>
        public void Dispose()
        {
            _disposeToken.Cancel();
            _disposeToken.Dispose();
        }

        /// <summary>
        /// A Task that waits for a single sync run to complete, and then reports the result.
        /// </summary> 
        private class WaitForSyncTask
        {
            private readonly TransactionWaiter _waiter;
            private readonly ITransactionSyncService _transactionSyncService;
            private readonly ITransactionSyncCommsProvider _comms;

            private readonly string _transactionGroup;
            private readonly TaskCompletionSource<TransactionWaitResult> _tcs;
            private CancellationTokenRegistration _cancelReg;

            public Task<TransactionWaitResult> Task => _tcs.Task;

            /// <summary>
            /// Creates a new WaitForSyncTask instance.
            /// </summary>
            public WaitForSyncTask(TransactionWaiter waiter, ITransactionSyncService transactionSyncService,
                ITransactionSyncCommsProvider comms, string transactionGroup, CancellationToken timeoutCancel)
            {
                _waiter = waiter;
                _transactionSyncService = transactionSyncService;
                _comms = comms;
                _transactionGroup = transactionGroup;
                _tcs = new TaskCompletionSource<TransactionWaitResult>();
                // A timeout or disposal of the waiter completes the wait as TimedOut through
                // OnCancel.
                _cancelReg = timeoutCancel.Register(OnCancel);

                // Hook the event handler
                _transactionSyncService.SyncEvent += SyncService_SyncEvent;
                // Initiate a sync
                _transactionSyncService.RequestSync();
            }

            /// <summary>
            /// Only SyncEnded matters. Each ended sync either settles the result or requests
            /// another sync. The wait loops until the transactions settle, comms go offline or the
            /// token is cancelled.
            /// </summary>
            private async void SyncService_SyncEvent(object sender, TransactionSyncEventArgs e)
            {
                if (e.EventType == SyncEventType.SyncEnded)
                {
                    // Finished the sync - but check the pending transactions to see if there is really anything left to wait for.
                    var immediateResult = await _waiter.CheckForWaitingTransactions(_transactionGroup).ConfigureAwait(false);
                    if (immediateResult != null)
                        Finish(immediateResult.Value);
                    else
                    {
                        // Not finished. If the comms is offline, just stop.
                        if (!await _comms.IsAvailable())
                            Finish(TransactionWaitResult.Unavailable);
                        else
                            _transactionSyncService.RequestSync();
                    }
                }
            }

            private void OnCancel()
            {
                Finish(TransactionWaitResult.TimedOut);
            }

            /// <summary>
            /// The first result wins. A later call from the timeout or a racing sync event does
            /// nothing, and only the winning call unhooks the handler and the cancel registration.
            /// </summary>
            private void Finish(TransactionWaitResult result)
            {
                if (_tcs.TrySetResult(result))
                {
                    _transactionSyncService.SyncEvent -= SyncService_SyncEvent;
                    _cancelReg.Dispose();
                }
            }
        }
    }
}
