/*
 * Two values naming whether a cache is shared or private.
 */
namespace WelriVio.Database.SQLite
{
    enum CacheMode
    {
        Shared,
        Private
    }
}
