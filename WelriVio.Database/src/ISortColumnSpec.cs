/*
 * Aliased column with the direction used when ordering.
 */
namespace WelriVio.Database
{
   public interface ISortColumnSpec : IAliasedColumnSpec
   {
      ESortOrder SortOrder { get; }
   }
}
