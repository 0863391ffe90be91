/*
 * SQL function that renders a tick timestamp as text; NULL stays NULL, an empty format falls back
 * to ObjectConverter.ToString, and any other format goes to DateTime.ToString.
 */
using System;
using System.Globalization;
using SQLitePCL;
using WelriVio.Utility;

namespace WelriVio.Database.SQLite.CustomFunctions
{
   internal sealed class DateTimeFormat : SQLiteCustomFunction
   {
      #region Public constants

      public const string FunctionName = "weltador_datetime_format";

      #endregion

      #region Public constructor

      public DateTimeFormat()
         : base(FunctionName, true, 2)
      {
      }
      #endregion

      #region Protected overridden methods

      protected override void OnExecute(sqlite3_context ctx, sqlite3_value[] args)
      {
         if (raw.sqlite3_value_type(args[0]) == raw.SQLITE_NULL)
         {
            raw.sqlite3_result_null(ctx);
            return;
         }
         var tsval = raw.sqlite3_value_int64(args[0]);
         // Kind is Unspecified, so a zone specifier such as "K" prints nothing.
         var ts = new DateTime(tsval, DateTimeKind.Unspecified);
         var fmt = raw.sqlite3_value_text(args[1]).utf8_to_string();
         string res;
         // The format branch uses the current culture of the calling thread, so "MMMM" yields
         // month names in that language.
         if (string.IsNullOrEmpty(fmt))
            res = ObjectConverter.ToString(ts);
         else
            res = ts.ToString(fmt, CultureInfo.CurrentCulture);
         raw.sqlite3_result_text(ctx, res);
      }
      #endregion
   }
}
