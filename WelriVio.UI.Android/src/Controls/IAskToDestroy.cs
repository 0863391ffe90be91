/*
 * Declares a single asynchronous method that yields a boolean readiness answer.
 */
using System.Threading.Tasks;

namespace WelriVio.UI.Controls
{
    public interface IAskToDestroy
    {
        Task<bool> ReadyToDestroyAsync();
    }
}
