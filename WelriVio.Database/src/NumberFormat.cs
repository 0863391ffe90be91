/*
 * Display formatting choice for numeric member values.
 */
using System;

namespace WelriVio.Database
{
   public enum NumberFormat
   {
      Unformatted,
      Decimal,
      Percentage,
      Currency
   }
}
