/*
 * Typed where comparison against a constant long value.
 */
namespace WelriVio.Database
{
   public interface IWhereLong : IWhereBaseTyped
   {
      long Value { get; }
   }
}
