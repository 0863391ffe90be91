namespace WelriVio.Database
{
   /// <summary>
   /// Enumerator that defines the sort order for a column
   /// </summary>
   public enum ESortOrder
   {
      /// <summary>
      /// A sort which results in the lowest valued rows
      /// appearing before the higher values (e.g. 1,2,3)
      /// </summary>
      Ascending,

      /// <summary>
      /// A sort which results in the highest valued rows
      /// appearing before the lower values (e.g. 3,2,1)
      /// </summary>
      Descending,

      NotSpecified,

      Desc = Descending
   }
}
