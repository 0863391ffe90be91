/*
 * Partial DatabaseInfo that keeps the fnd$database_info table name in a TableName constant.
 */
using System.ComponentModel.DataAnnotations;
using WelriVio.AppData;
using WelriVio.Data;
using WelriVio.Data.Sync;

namespace WelriVio.AppData.Model
{
   public partial class DatabaseInfo
   {
      public const string TableName = "fnd$database_info";

   }
}
