/*
 * Source table in a statement, carrying its kind and alias.
 */
namespace WelriVio.Database
{
   public interface ITableSpec : IWriteSql
   {
      ETableSpec Kind { get; }
      string TableAlias { get; }
   }
}
