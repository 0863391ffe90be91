namespace Weltador.Mobile.MWorkOrder.Data
{
   using System;
   using System.Linq;
   using WelriVio.Data;
   using WelriVio.Database;
   using WelriVio.Utility;

   /// <summary>
   /// Extension methods for RowBase objects.
   /// </summary>
   public static class RowBaseExtensions
   {
      /// <summary>
      /// Determines whether a row is new (has not been saved).
      /// </summary>
      /// <param name="row">The row.</param>
      /// <returns>True if the row is new, otherwise false.</returns>
      public static Boolean IsNew(this RowBase row)
      {
         if (row == null)
         {
            throw new ArgumentNullException("row");
         }

         // A row id of zero or below means the database has not yet assigned one, so the row
         // counts as unsaved.
         return row.RowId <= 0;
      }
   }

   /// <summary>
   /// Extension methods for Enumeration objects.
   /// </summary>
   public static class EnumExtensions
   {
      /// <summary>
      /// Gets a localised string for the current value in the current culture.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="map">The enumeration map.</param>
      /// <returns>The localised string.</returns>
      public static String ToLocalisedString(this Enum value, IMapEnumeration map)
      {
         // Enum types with no mapping, or values with no matching entry, fall back to the plain
         // enum name rather than failing.
         IMetaEnumeration enums = map.GetEnumeration(value.GetType());
         if (enums != null)
         {
            // Object.Equals compares the boxed enum values, so the stored local value must be of
            // the same enum type to match.
            IMetaEnumValue item = enums.Values.FirstOrDefault(x => Object.Equals(x.LocalValue, value));
            if (item != null)
            {
               return item.DisplayName;
            }
         }

         return value.ToString();
      }
   }
}
