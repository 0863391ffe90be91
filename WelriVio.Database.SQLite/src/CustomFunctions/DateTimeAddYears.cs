/*
 * Supplies the year step for DateTimeAddInteger, which handles the NULL check, tick reading and
 * result writing around Add.
 */
using System;

namespace WelriVio.Database.SQLite.CustomFunctions
{
   internal sealed class DateTimeAddYears : DateTimeAddInteger
   {
      #region Public constants

      public const string FunctionName = "weltador_datetime_add_years";

      #endregion

      #region Public constructor

      public DateTimeAddYears()
      : base(FunctionName)
      {
      }

      #endregion

      #region Override DateTimeAddInteger

      protected override DateTime Add(DateTime ts, int value)
      {
         // AddYears turns February 29 into February 28 when the target year is not a leap year.
         return ts.AddYears(value);
      }

      #endregion
   }
}
