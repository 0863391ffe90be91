/*
 * Row type for fnd$edm_file. The constructor passes the table name to RemoteRow and sets
 * EntitySetName to EdmFiles.
 */
using System.ComponentModel.DataAnnotations;
using WelriVio.AppData;
using WelriVio.Data;
using WelriVio.Data.Sync;
using WelriVio.Database;

namespace WelriVio.AppData.Model
{
   public partial class EdmFile : RemoteRow
   {
      public const string DbTableName = "fnd$edm_file";
      public EdmFile() : base(DbTableName)
      {
         EntitySetName = "EdmFiles";
      }

   }
}
