/*
 * Typed where comparison against a constant boolean value.
 */
namespace WelriVio.Database
{
   public interface IWhereBool : IWhereBaseTyped
   {
      bool Value { get; }
   }
}
