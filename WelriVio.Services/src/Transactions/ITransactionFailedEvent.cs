/*
 * Declares an asynchronous handler for a failed transaction event. It receives the event, entity,
 * operation, error text, and key and value lists, and returns a flag.
 */
using WelriVio.Data.Transitions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelriVio.Services.Transactions
{
    public interface ITransactionFailedEvent
    {
        Task<bool> HandleFailedEvent(string eventName, string entityName, OperationType action, string errorMessage, List<string> keys, List<string> values);
    }
}
