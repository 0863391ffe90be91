/*
 * Procedure exception raised with a wait result about outstanding transactions; it keeps that
 * result for callers and picks its message from it. Only FailingTransactions gets the failing
 * message, and every other wait result gets the waiting message.
 */
using WelriVio.AppData.Execution.Procedures;
using WelriVio.AppData.Online;
using WelriVio.Localization;

namespace WelriVio.AppData.Execution
{
    public sealed class UnfinishedTransactionsException : ProcedureException
    {
        public TransactionWaitResult WaitResult { get; }

        public UnfinishedTransactionsException(TransactionWaitResult waitResult)
            : base(GetMessage(waitResult))
        {
            WaitResult = waitResult;
        }

        /// <summary>
        /// Static because it runs inside the base constructor argument, before the instance exists.
        /// </summary>
        static string GetMessage(TransactionWaitResult waitResult)
        {
            switch (waitResult)
            {
                case TransactionWaitResult.FailingTransactions:
                    return Strings.UnfinishedTransactionsFailing;
                default:
                    return Strings.UnfinishedTransactionsWaiting;
            }
        }
    }

}
