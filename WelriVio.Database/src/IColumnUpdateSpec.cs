/*
 * Column in an insert or update, tagged as set by value or by expression.
 */
namespace WelriVio.Database
{
   public interface IColumnUpdateSpec : IColumnSpec
   {
      EUpdateColumn UpdateType { get; }
   }
}
