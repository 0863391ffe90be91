/*
 * Table source given directly by its table name.
 */
namespace WelriVio.Database
{
   public interface ITableNameSpec : ITableSpec
   {
      string TableName { get; }
   }

}
