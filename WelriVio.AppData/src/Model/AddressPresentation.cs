/*
 * Row type for the fnd$address_presentation table. Its constructor passes the DbTableName constant
 * to the RemoteRow base.
 */
using System.ComponentModel.DataAnnotations;
using WelriVio.Data;

namespace WelriVio.AppData.Model
{
   public partial class AddressPresentation : RemoteRow
   {
      public AddressPresentation() : base(DbTableName)
      {

      }
      public const string DbTableName = "fnd$address_presentation";
   }
}
