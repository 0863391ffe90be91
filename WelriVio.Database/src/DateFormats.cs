namespace WelriVio.Database
{
   /// <summary>
   /// How a date column is shown and keyed. Unspecified is zero, so an unset format shows date and
   /// time; the other names are kept for older callers of the same format.
   /// </summary>
   public enum DateFormats
   {
      Unspecified,
      Date,
      Time,
      DateTime,
      DateWithTimeZone,
      DateOnly = Date,
      TimeOnly = Time,
      DateAndTime = DateTime,
      DateWithoutTimeZone = Date,
      TimeWithoutTimeZone = Time
   }
}
