/*
 * Writable SQL statement spec tagged with its statement kind.
 */
namespace WelriVio.Database
{
   public interface ISqlSpec : IWriteSql
    {
      ESqlSpec Kind { get; }
   }
}
