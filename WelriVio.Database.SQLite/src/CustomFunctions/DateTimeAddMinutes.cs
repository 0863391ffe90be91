/*
 * Supplies the minute step for DateTimeAddNumber, which handles the NULL check, tick reading and
 * result writing around Add.
 */
using System;

namespace WelriVio.Database.SQLite.CustomFunctions
{
   internal sealed class DateTimeAddMinutes : DateTimeAddNumber
   {
      #region Public constants

      public const string FunctionName = "weltador_datetime_add_minutes";

      #endregion

      #region Public constructor

      public DateTimeAddMinutes()
      : base(FunctionName)
      {
      }

      #endregion

      #region Override DateTimeAddNumber

      protected override DateTime Add(DateTime ts, double value)
      {
         // For example 2.5 adds two minutes and 30 seconds.
         return ts.AddMinutes(value);
      }

      #endregion
   }
}
