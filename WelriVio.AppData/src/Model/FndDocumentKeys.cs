/*
 * Row type for fnd_document_keys, a table name without the fnd$ prefix, passed to RemoteRow.
 */
using WelriVio.Data;
using System.ComponentModel.DataAnnotations;

namespace WelriVio.AppData.Model
{
   public partial class FndDocumentKeys : RemoteRow
   {
      public const string DbTableName = "fnd_document_keys";
      public FndDocumentKeys() : base(DbTableName)
      {
      }
   }
}
