/*
 * Two outcomes of preparing a cache: Ready or Offline.
 */
namespace WelriVio.AppData.Cache
{
    public enum PrepareCacheResult
    {
        Ready,
        Offline
    }
}
