namespace WelriVio.Database
{
   /// <summary>
   /// Enumeration to define the functions that are available for the columns
   /// </summary>
   public enum EColumnFunction
   {
      /// <summary>
      /// No function (only appropriate for GUI)
      /// </summary>
      None,

      /// <summary>
      /// Selects the minimum value of the column
      /// </summary>
      MinFunction,

      /// <summary>
      /// Selects the maximum value of the column
      /// </summary>
      MaxFunction,

      /// <summary>
      /// Selects the number of instances of the column
      /// </summary>
      CountFunction,

      /// <summary>
      /// Selects the total of the column
      /// </summary>
      SumFunction,

      /// <summary>
      /// Selects the mean of the column
      /// </summary>
      AvgFunction,

      /// <summary>
      /// Selects a zero value if the column is null
      /// </summary>
      ZeroIfNullFunction,

      Min = MinFunction,
      Max = MaxFunction,
      Count = CountFunction,
      Sum = SumFunction,
      Avg = AvgFunction,
   }
}
