using System.Collections;

namespace WelriVio.Database
{
   public interface IWhereNDetail : IWhereBaseTyped
   {
      /// <summary>
      /// Values are written as a bracketed list, one parameter for each value.
      /// </summary>
      IEnumerable Values { get; }
      int StartValueIndex { get; }  // This is the index of the first parameter, if not -1
   }
}
