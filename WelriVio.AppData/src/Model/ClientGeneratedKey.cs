/*
 * Row type derived from RowBase, whose table name constant is fnd$client_generated_key.
 */
using WelriVio.Data;
using WelriVio.AppData;

namespace WelriVio.AppData.Model
{
   public partial class ClientGeneratedKey : RowBase
   {
      public const string DbTableName = "fnd$client_generated_key";
     
   }
}
