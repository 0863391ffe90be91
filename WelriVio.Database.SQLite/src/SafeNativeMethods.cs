/*
 * Closes a native SQLite handle with sqlite3_close_v2 on iOS and sqlite3_close elsewhere,
 * returning the SQLite result code.
 */
using WelriVio.Utility;
using SQLitePCL;

namespace WelriVio.Database.SQLite
{
   internal static class SafeNativeMethods
   {
      public static int SQLiteClose(sqlite3 db)
      {
         if (DeviceInfo.OperatingSystem == OperatingSystem.iOS)
            return raw.sqlite3_close_v2(db);
         return raw.sqlite3_close(db);
      }
   }
}
