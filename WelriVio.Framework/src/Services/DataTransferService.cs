/*
 * Holds a transfer byte limit constant and the contract for sending a string and receiving a
 * string asynchronously.
 */
using WelriVio.AppData.Execution;
using System.Threading.Tasks;

namespace WelriVio.Framework.Services
{
    public static class DataTransferConstants
    {
        public const int MaxTransferBytes = 2953;
    }

    public interface IDataTransferService
    {
        Task<ExecuteResult> TransferDataAsync(string input);

        Task<string> ReceiveDataAsync();
    }
}
