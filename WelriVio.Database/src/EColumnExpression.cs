/*
 * Type of IColumnAndExpression.ColumnExpression, whose only kind is IncrementColumn.
 */
namespace WelriVio.Database
{
   public enum EColumnExpression
   {
      IncrementColumn,
   }
}
