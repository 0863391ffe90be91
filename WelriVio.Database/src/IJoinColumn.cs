/*
 * One join condition: a left and right aliased column, each with its own column function.
 */
namespace WelriVio.Database
{
   public interface IJoinColumn
   {
      IAliasedColumnSpec Left { get; }
      EColumnFunction LeftFunction { get; }
      IAliasedColumnSpec Right { get; }
      EColumnFunction RightFunction { get; }
   }
}
