/*
 * Row type for fnd$edm_application, passing the DbTableName constant to RemoteRow. Unlike
 * DocIssue, it sets no EntitySetName.
 */
using System.ComponentModel.DataAnnotations;
using WelriVio.AppData;
using WelriVio.Data;
using WelriVio.Database;

namespace WelriVio.AppData.Model
{
   public partial class EdmApplication : RemoteRow
   {
      public const string DbTableName = "fnd$edm_application";
      public EdmApplication() : base(DbTableName)
      {
      }
   }
}
