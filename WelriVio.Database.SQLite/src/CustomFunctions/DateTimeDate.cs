/*
 * SQL function that cuts a tick timestamp back to midnight of its day and returns the result as
 * ticks, passing NULL through unchanged.
 */
using System;
using SQLitePCL;

namespace WelriVio.Database.SQLite.CustomFunctions
{
   internal sealed class DateTimeDate : SQLiteCustomFunction
   {
      #region Public constants

      public const string FunctionName = "weltador_datetime_date";

      #endregion

      #region Public constructor

      public DateTimeDate()
         : base(FunctionName, true, 1)
      {
      }
      #endregion

      #region Protected overridden methods

      protected override void OnExecute(sqlite3_context ctx, sqlite3_value[] args)
      {
         // NULL input gives NULL instead of midnight of tick zero.
         if (raw.sqlite3_value_type(args[0]) == raw.SQLITE_NULL)
         {
            raw.sqlite3_result_null(ctx);
            return;
         }
         var tsval = raw.sqlite3_value_int64(args[0]);
         // One day plus one hour, 900,000,000,000 ticks, comes back as 864,000,000,000.
         var ts = new DateTime(tsval, DateTimeKind.Unspecified);
         // the SQLite 3.8.9 std.dev.build doesn't understand the new DATETIME data type, so reverted back to INTEGER
         raw.sqlite3_result_int64(ctx, ts.Date.Ticks);
      }
      #endregion
   }
}
