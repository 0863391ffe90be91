/*
 * Named column that can write its own SQL text.
 */
namespace WelriVio.Database
{
   public interface IColumnSpec : IWriteSql
   {
      string ColumnName { get; }
   }
}
