/*
 * Row type for fnd$mobile_client_param. Its constructor passes DbTableName to the RemoteRow base.
 */
using WelriVio.Data;
using System.ComponentModel.DataAnnotations;

namespace WelriVio.AppData.Model
{
   public partial class MobileClientParam : RemoteRow
   {
      public const string DbTableName = "fnd$mobile_client_param";
      public MobileClientParam() : base(DbTableName)
      {
      }
   }
}
