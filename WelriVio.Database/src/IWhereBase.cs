/*
 * Where element on an aliased column with a comparison operator.
 */
namespace WelriVio.Database
{
   public interface IWhereBase : IWhereElement, IAliasedColumnSpec
   {
      EComparisonMethod Comparer { get; }
   }
}
