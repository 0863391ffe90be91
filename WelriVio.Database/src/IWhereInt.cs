/*
 * Typed where comparison against a constant int value.
 */
namespace WelriVio.Database
{
   public interface IWhereInt : IWhereBaseTyped
   {
      int Value { get; }
   }
}
