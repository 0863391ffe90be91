/*
 * Whether an updated column takes a plain value or an expression.
 */
namespace WelriVio.Database
{
   public enum EUpdateColumn
   {
      UpdateValue,
      UpdateExpression,
   }
}
