/*
 * Supplies the hour step for DateTimeAddNumber, which handles the NULL check, tick reading and
 * result writing around Add.
 */
using System;

namespace WelriVio.Database.SQLite.CustomFunctions
{
   internal sealed class DateTimeAddHours : DateTimeAddNumber
   {
      #region Public constants

      public const string FunctionName = "weltador_datetime_add_hours";

      #endregion

      #region Public constructor

      public DateTimeAddHours()
      : base(FunctionName)
      {
      }

      #endregion

      #region Override DateTimeAddNumber

      protected override DateTime Add(DateTime ts, double value)
      {
         // For example 0.5 adds 30 minutes, which is 18,000,000,000 ticks.
         return ts.AddHours(value);
      }

      #endregion
   }
}
