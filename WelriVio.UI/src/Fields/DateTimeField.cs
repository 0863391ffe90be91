using System;
using System.Globalization;

namespace WelriVio.UI.Fields
{
   public class DateTimeField : Field
   {
      public DateTimeField()
      {
         FieldType = "DateTimeField";
      }

      public override string FormatValue(object value)
      {
         if (value is DateTime dateTime)
         {
            return FormatDateTime(dateTime);
         }
         else
         {
            return base.FormatValue(value);
         }
      }

      public static string FormatDateTime(DateTime value)
      {
         // "g" gives the short date and short time of the user's culture.
         var stringValue = value.ToString("g", CultureInfo.CurrentCulture);

         // This method replaces the LTR-direction character with a whitespace character in the date string.
         // This solution make the date string directionality permanently ltr, but it fixes the cursor placement in the text box in Right-to-left cultures.
         var charactersToReplace = new string(new char[] { ' ', '\x200E' });
         // Only the exact pair of a space followed by the left-to-right mark is replaced; a lone
         // mark is kept.
         return stringValue.Replace(charactersToReplace, " ");
      }
   }
}
