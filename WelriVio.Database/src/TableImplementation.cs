/*
 * Whether a table is physical or a view; Physical and BaseTable alias Table.
 */
namespace WelriVio.Database
{
   public enum TableImplementation
   {
      None, Table, View,
      Physical = Table, BaseTable = Table
   }
}
