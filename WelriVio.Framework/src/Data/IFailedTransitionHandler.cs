/*
 * Async handler that is given a failed transition's data and returns a boolean.
 */
using System.Threading.Tasks;

namespace WelriVio.Framework.Data
{
    public interface IFailedTransitionHandler
    {
        Task<bool> HandleFailedTransition(TransitionData transition);
    }
}
