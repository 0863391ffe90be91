/*
 * Declares the single request that UpdateHandler makes after every submit.
 */
namespace WelriVio.Framework
{
    public interface ISyncController
    {
        void RequestSync();
    }
}
