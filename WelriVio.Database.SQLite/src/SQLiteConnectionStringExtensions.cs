/*
 * Builds the pool data for a connection: pool size, connect timeout, resolved file path, password
 * as key, read-write open flags with shared or private cache, and busy timeout.
 */
using System;
using WelriVio.Utility;

namespace WelriVio.Database.SQLite
{

internal static class SQLiteConnectionStringExtensions
{
    internal static DbPoolData<SQLiteConnectionData> CreatePoolData(
        this SQLiteConnectionStringBuilder builder)
    {
        if (builder == null) { throw new ArgumentNullException("builder"); }
        // ConnectTimeout is read as seconds. BusyTimeout is converted to milliseconds and
        // truncated, so 2.5 becomes 2500.
        return new SQLitePoolData(
            builder.MaxPoolSize,
            TimeSpan.FromSeconds(builder.ConnectTimeout),
            DataSourceHelper.Instance.GetPath(builder.DataSource),
            builder.Password,
            SQLitePCL.raw.SQLITE_OPEN_READWRITE | ((builder.Cache == CacheMode.Shared) ?
                SQLitePCL.raw.SQLITE_OPEN_SHAREDCACHE : SQLitePCL.raw.SQLITE_OPEN_PRIVATECACHE),
            (int)(builder.BusyTimeout * 1000));
    }
}

}
