/*
 * Where comparison of a column against the results of a nested select.
 */
namespace WelriVio.Database
{
   public interface IWhereNNested : IWhereBase
   {
      ISelectSpec NestedSelect { get; }
   }
}
