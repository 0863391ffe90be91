/*
 * Base for SQL functions that add a possibly fractional count to a timestamp stored as .NET ticks;
 * OnExecute is sealed, so subclasses only supply Add.
 */
using System;
using SQLitePCL;

namespace WelriVio.Database.SQLite.CustomFunctions
{
   internal abstract class DateTimeAddNumber : SQLiteCustomFunction
   {
      #region Public constructor

      public DateTimeAddNumber(string name)
         : base(name, true, 2)
      {
      }

      #endregion


      #region Abstract methods

      protected abstract DateTime Add(DateTime ts, double value);

      #endregion

      #region Protected overridden methods

      protected sealed override void OnExecute(sqlite3_context ctx, sqlite3_value[] args)
      {
         // Only the timestamp is checked for NULL; a NULL count reads as 0.0 and adds nothing.
         if (raw.sqlite3_value_type(args[0]) == raw.SQLITE_NULL)
         {
            raw.sqlite3_result_null(ctx);
            return;
         }
         var tsval = raw.sqlite3_value_int64(args[0]);
         var nval = raw.sqlite3_value_double(args[1]);
         // DateTime rejects tick values outside its range with ArgumentOutOfRangeException, before
         // Add runs.
         var ts = new DateTime(tsval, DateTimeKind.Unspecified);
         ts = Add(ts, nval);
         // the SQLite 3.8.9 std.dev.build doesn't understand the new DATETIME data type, so reverted back to INTEGER
         raw.sqlite3_result_int64(ctx, ts.Ticks);
      }
      #endregion
   }
}
