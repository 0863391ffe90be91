/*
 * Row type for fnd$mobile_client_security. The constructor hands the DbTableName constant to the
 * RemoteRow base.
 */
using WelriVio.Data;
using System.ComponentModel.DataAnnotations;

namespace WelriVio.AppData.Model
{
   public partial class ClientSecurity : RemoteRow
   {
      public const string DbTableName = "fnd$mobile_client_security";
      public ClientSecurity() : base(DbTableName)
      {
      }
   }
}
