/*
 * Supplies the second step for DateTimeAddInteger, which handles the NULL check, tick reading and
 * result writing around Add.
 */
using System;

namespace WelriVio.Database.SQLite.CustomFunctions
{
   internal sealed class DateTimeAddSeconds : DateTimeAddInteger
   {
      #region Public constants

      public const string FunctionName = "weltador_datetime_add_seconds";

      #endregion

      #region Public constructor

      public DateTimeAddSeconds()
      : base(FunctionName)
      {
      }

      #endregion

      #region Override DateTimeAddInteger

      protected override DateTime Add(DateTime ts, int value)
      {
         // The count arrives as an int, so only whole seconds: 90 adds 900,000,000 ticks.
         return ts.AddSeconds(value);
      }

      #endregion
   }
}
