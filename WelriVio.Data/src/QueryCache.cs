namespace WelriVio.Data
{
   /// <summary>
   /// Class responsible for providing access to the IQToolkit query cache.
   /// </summary>
   public static class QueryCache
   {
      /// <summary>
      /// Whether the query cache is enabled or disabled.
      /// </summary>
      public static bool IsEnabled { get { return IQToolkit.QueryCache.IsEnabled; } set { IQToolkit.QueryCache.IsEnabled = value; } }

      /// <summary>
      /// Clears the query cache.
      /// </summary>
      public static void Clear()
      {
         // Instance can be null, in which case clearing does nothing.
         var cache = IQToolkit.QueryCache.Instance;
         if ( cache != null )
         {
            cache.Clear();
         }
      }
   }
}
