/*
 * Selected column with an aggregate function and an output alias.
 */
namespace WelriVio.Database
{
   public interface ISelectColumnSpec : IAliasedColumnSpec
   {
      EColumnFunction ColumnFunction { get; }
      string ColumnAlias { get; }
   }
}
