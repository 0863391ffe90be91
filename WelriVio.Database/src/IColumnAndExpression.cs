/*
 * Update column set by an expression kind plus an integer Amount.
 */
namespace WelriVio.Database
{
   public interface IColumnAndExpression : IColumnUpdateSpec
   {
      EColumnExpression ColumnExpression { get; }
      int Amount { get; }
   }

}
