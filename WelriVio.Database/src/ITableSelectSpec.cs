/*
 * Table source produced by a nested select spec.
 */
namespace WelriVio.Database
{
   public interface ITableSelectSpec : ITableSpec
   {
      ISelectSpec Select { get; }
   }
}
