/*
 * Row type for fnd$doc_reference_object. The constructor gives RemoteRow the table name and sets
 * EntitySetName to DocReferenceObjects.
 */
using System.ComponentModel.DataAnnotations;
using WelriVio.AppData;
using WelriVio.Data;
using WelriVio.Database;

namespace WelriVio.AppData.Model
{
   public partial class DocReferenceObject : RemoteRow
   {
      public const string DbTableName = "fnd$doc_reference_object";
      public DocReferenceObject() : base(DbTableName)
      {
         EntitySetName = "DocReferenceObjects";
      }

   }
}
