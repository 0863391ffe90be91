/*
 * Carries a record's entity name and key reference to the document details location. It can also
 * carry the row id of one document reference and whether revisions are enabled. The values are set
 * only in the constructors and are marked as data members, so they can travel inside a serialized
 * navigation parameter.
 */
using System.Runtime.Serialization;
using WelriVio.UI.Navigation;

namespace WelriVio.Framework.UI.Attachments
{
   [DataContract]
   public sealed class DocumentNavParam : NavigationParameter
   {
      #region Constructors

      /// <summary>
      /// Leaves DocumentReferenceRowId null and RevisionEnabled false.
      /// </summary>
      public DocumentNavParam(string entityName, string keyRef)
      {
         this.EntityName = entityName;
         this.KeyRef = keyRef;
      }

      public DocumentNavParam(string entityName, string keyRef, long? documentReferenceRowId, bool revisionEnabled)
      {
         this.EntityName = entityName;
         this.KeyRef = keyRef;
         this.DocumentReferenceRowId = documentReferenceRowId;
         this.RevisionEnabled = revisionEnabled;
      }

      #endregion

      #region Properties

      [DataMember]
      public string EntityName { get; private set; }

      [DataMember]
      public string KeyRef { get; private set; }

      /// <summary>
      /// The list passes null here when it opens details to add a new document.
      /// </summary>
      [DataMember]
      public long? DocumentReferenceRowId { get; private set; }

      [DataMember]
      public bool RevisionEnabled { get; private set; }

      #endregion
   }
}
