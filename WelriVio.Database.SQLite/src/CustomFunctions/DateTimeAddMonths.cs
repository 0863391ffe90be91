/*
 * Supplies the month step for DateTimeAddInteger, which handles the NULL check, tick reading and
 * result writing around Add.
 */
using System;

namespace WelriVio.Database.SQLite.CustomFunctions
{
   internal sealed class DateTimeAddMonths : DateTimeAddInteger
   {
      #region Public constants

      public const string FunctionName = "weltador_datetime_add_months";

      #endregion

      #region Public constructor

      public DateTimeAddMonths()
      : base(FunctionName)
      {
      }

      #endregion

      #region Override DateTimeAddInteger

      protected override DateTime Add(DateTime ts, int value)
      {
         // AddMonths clamps the day to the target month, so January 31 plus 1 gives February 28 or
         // 29.
         return ts.AddMonths(value);
      }

      #endregion
   }
}
