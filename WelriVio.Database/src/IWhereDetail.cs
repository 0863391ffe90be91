namespace WelriVio.Database
{
   public interface IWhereDetail : IWhereBaseTyped
   {
      /// <summary>
      /// A null value is written as a null test rather than a comparison.
      /// </summary>
      object Value { get; }
      int ValueIndex { get; }   // This is the index of the parameter, if not -1
   }
}
