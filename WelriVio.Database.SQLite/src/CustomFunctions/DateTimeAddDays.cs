/*
 * Supplies the day step for DateTimeAddNumber, which reads the tick timestamp and the double
 * count, calls Add and returns the new ticks.
 */
using System;

namespace WelriVio.Database.SQLite.CustomFunctions
{
   internal sealed class DateTimeAddDays : DateTimeAddNumber
   {
      #region Public constants

      public const string FunctionName = "weltador_datetime_add_days";

      #endregion

      #region Public constructor

      public DateTimeAddDays()
      : base(FunctionName)
      {
      }

      #endregion

      #region Override DateTimeAddNumber

      protected override DateTime Add(DateTime ts, double value)
      {
         // For example 1.5 adds 36 hours, and a negative value subtracts.
         return ts.AddDays(value);
      }

      #endregion
   }
}
