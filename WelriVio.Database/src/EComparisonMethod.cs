/*
 * Where comparison operators; In shares the value of Equals, so the two cannot be told apart.
 */
namespace WelriVio.Database
{
   public enum EComparisonMethod
   {
      Equals,
      LessThan,
      GreaterThan,
      NotGreaterThan,
      NotLessThan,
      NotEqual,
      In = Equals
   }

}
