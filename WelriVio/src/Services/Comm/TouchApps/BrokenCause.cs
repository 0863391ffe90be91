/*
 * Pairs a BrokenReason with the CloudException behind it. Both are set only in the constructor,
 * which rejects a null exception.
 */
using Weltador.Cloud.Client.Exceptions;
using WelriVio.Services.Transactions;
using System;

namespace WelriVio.Services.Comm.TouchApps
{
    public class BrokenCause
    {
        public BrokenReason Reason { get; private set; }

        public CloudException Exception { get; private set; }

        public BrokenCause(BrokenReason reason, CloudException exception)
        {
            Reason = reason;
            Exception = exception ?? throw new ArgumentNullException(nameof(exception));
        }
    }
}
