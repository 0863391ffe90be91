using System;
using System.Threading.Tasks;

namespace WelriVio.AppData.Online
{
    /// <summary>
    /// Waits until the pending transactions of a transaction group have been sent.
    /// </summary>
    public interface ITransactionWaiter
    {
        Task<TransactionWaitResult> WaitForTransactionsToSend(string transactionGroup, TimeSpan timeout);
    }
}
