/*
 * Declares the cause strings attached to data-change events and the contract for staging row
 * inserts, updates and deletes and then submitting them together.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using WelriVio.Data;

namespace WelriVio.Framework.Data
{
    public static class DataChangedCauses
    {
        /// <summary>
        /// UpdateHandler publishes its events with User, so consumers can tell those apart from
        /// events raised with this Sync cause.
        /// </summary>
        public const string BackgroundSync = "Sync";
        public const string User = "User";
    }

    public interface IUpdateHandler
    {
        void Attach<T>(T row) where T : RowBase;
        void Detach<T>(T row) where T : RowBase;
        void DeleteOnSubmit<T>(T row) where T : RowBase;
        Task SubmitChangesAsync();
        Task SubmitChangesAsyncLocally();
        void ForgetChanges();
        IUpdateHandler CreateUpdateHandler();
    }
}
