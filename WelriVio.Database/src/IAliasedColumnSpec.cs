/*
 * Column spec qualified by the alias of the table it belongs to.
 */
namespace WelriVio.Database
{
   public interface IAliasedColumnSpec : IColumnSpec
   {
      string TableAlias { get; }
   }
}
