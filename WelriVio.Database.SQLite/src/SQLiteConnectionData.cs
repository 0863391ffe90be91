/*
 * An immutable bundle of one native SQLite handle, the custom functions registered on it, and the
 * read/write lock shared by every handle that the same pool data opens.
 */
using System.Threading;
using System.Collections.Generic;
using WelriVio.Database.SQLite.CustomFunctions;

namespace WelriVio.Database.SQLite
{
internal class SQLiteConnectionData
{
    internal SQLiteConnectionData(SQLitePCL.sqlite3 db, IReadOnlyCollection<SQLiteCustomFunction> functions, ReaderWriterLockSlim rwLock)
    {
        Db = db;
        Functions = functions;
        RwLock = rwLock;
    }
    public SQLitePCL.sqlite3 Db { get; }
    public IReadOnlyCollection<SQLiteCustomFunction> Functions { get; }
    public ReaderWriterLockSlim RwLock { get; }
}

}
