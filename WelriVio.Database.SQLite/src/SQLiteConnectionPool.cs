/*
 * A SQLite connection pool whose CloseDb closes an entry's native handle and ignores null entries.
 */
namespace WelriVio.Database.SQLite
{
internal class SQLiteConnectionPool : DbConnectionPool<SQLiteConnectionData>
{
    internal SQLiteConnectionPool()
    {
    }

    protected override void CloseDb(SQLiteConnectionData value)
    {
        if (value != null)
        {
            SafeNativeMethods.SQLiteClose(value.Db);
        }
    }
}

}
