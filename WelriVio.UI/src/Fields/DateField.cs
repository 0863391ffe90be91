/*
 * Formats DateTime values as a short date ("d") in the current culture; any other value falls back
 * to the base formatting.
 */
using System;
using System.Globalization;

namespace WelriVio.UI.Fields
{
   public class DateField : Field
   {
      public DateField()
      {
         FieldType = "DateField";
      }

      public override string FormatValue(object value)
      {
         if (value is DateTime dateTime)
         {
            return FormatDate(dateTime);
         }
         else
         {
            return base.FormatValue(value);
         }
      }

      public static string FormatDate(DateTime value)
      {
         return value.ToString("d", CultureInfo.CurrentCulture);
      }
   }
}
