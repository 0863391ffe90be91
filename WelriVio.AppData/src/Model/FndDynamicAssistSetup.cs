/*
 * Row type for fnd_dynamic_assist_setup. The constructor passes its table name to RemoteRow.
 */
using WelriVio.Data;

namespace WelriVio.AppData.Model
{
   public partial class FndDynamicAssistSetup : RemoteRow
   {
      public const string DbTableName = "fnd_dynamic_assist_setup";

      public FndDynamicAssistSetup() : base(DbTableName)
      {
      }
   }
}
