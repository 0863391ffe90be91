/*
 * Where comparison whose column also carries a .NET type.
 */
namespace WelriVio.Database
{
   public interface IWhereBaseTyped : IWhereBase, ITypedColumnSpec
   {
   }
}
