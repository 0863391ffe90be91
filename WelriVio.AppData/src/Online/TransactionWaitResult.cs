/*
 * Outcomes of waiting for a transaction group's sends; FailingTransactions aliases Failed.
 */
namespace WelriVio.AppData.Online
{
    public enum TransactionWaitResult
    {
        Succceeded,
        Failed,
        Unavailable,
        TimedOut,
        FailingTransactions = Failed
    }
}
