/*
 * Compiles a SQL string that may hold several statements into prepared handles, and finalizes
 * lists of them.
 */
using SQLitePCL;
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.Database.SQLite
{
   internal static class SQLiteHelper
   {
      public static sqlite3_stmt[] PrepareCommand(sqlite3 db, string sql)
      {
         IList<sqlite3_stmt> statements = new List<sqlite3_stmt>();
         int res;
         while (true)
         {
            string rem;
            sqlite3_stmt stat;
            res = raw.sqlite3_prepare_v2(db, sql, out stat, out rem);
            if (res != raw.SQLITE_OK)
               break;
            // A segment holding only whitespace or a comment prepares to a null handle and is
            // skipped; "-- note" alone therefore ends in the no-statements exception.
            if (stat != null)
               statements.Add(stat);
            // "SELECT 1; SELECT 2;" loops twice: the first tail is " SELECT 2;", the second is
            // empty.
            if (string.IsNullOrWhiteSpace(rem))
               break;
            sql = rem;
         }
         if (res != raw.SQLITE_OK)
         {
            // Read before finalizing, while it still describes the failed prepare.
            var msg = raw.sqlite3_errmsg(db).utf8_to_string();
            FinalizeStatements(statements, false);
            throw new SQLiteException(res, msg);
         }
         if (!statements.Any())
            throw new SQLiteException("No statements in command");
         return statements.ToArray();
      }

      public static void FinalizeStatements(IList<sqlite3_stmt> statements, bool exceptLast)
      {
         if (statements != null)
         {
            // exceptLast leaves the final handle for the caller; on an empty list the count is -1
            // and the loop does nothing.
            var cnt = exceptLast ? statements.Count - 1 : statements.Count;
            for (var i = 0; i < cnt; i++)
            {
               var stat = statements[i];
               if (stat != null)
                  raw.sqlite3_finalize(stat);
            }
         }
      }
   }
}
