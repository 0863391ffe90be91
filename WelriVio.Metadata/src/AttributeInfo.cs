using System;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Metadata
{
   /// <summary>
   /// This class represents an attribute on an entity or structure in the ProjectionGetMetadata document.
   /// </summary>
   public sealed class AttributeInfo
   {
      private readonly IMetadata _metadata;


      /// <summary>
      /// Gets the entity or structure that the attribute belongs to.
      /// </summary>
      public RecordType RecordType { get; }


      /// <summary>
      /// Gets the entity that the attribute belongs to.
      /// Note: It might belong to a structure instead, so the returned value could be null.
      /// </summary>
      public EntityInfo Entity
      {
         get
         {
            // Null when the attribute belongs to a structure.
            return RecordType as EntityInfo;
         }
      }


      /// <summary>
      /// Gets the structure that the attribute belongs to.
      /// Note: It might belong to an entity instead, so the returned value could be null.
      /// </summary>
      public StructureInfo Structure
      {
         get
         {
            return RecordType as StructureInfo;
         }
      }


      /// <summary>
      /// Gets the name of the attribute.
      /// </summary>
      public string Name { get; }


      /// <summary>
      /// Gets the 'attribute' node from the metadata document
      /// </summary>
      public CpiAttribute CpiAttribute { get; }


      /// <summary>
      /// Gets the IM metadata member for the attribute.
      /// </summary>
      /// <remarks>
      /// This property is guaranteed to be non-null.
      /// </remarks>
      public IMetaDataMember Member { get; }


      /// <summary>
      /// Gets whether the attribute is a system attribute, i.e. ObjState, ObjVersion, etc.
      /// </summary>
      public bool IsSystemAttribute
      {
         get
         {
            // System attributes have a member but no node in the metadata document, which is what
            // marks them.
            return CpiAttribute == null;
         }
      }


      #region Get

      /// <summary>
      /// Gets the metadata information for an attribute.
      /// </summary>
      public static AttributeInfo Get(IMetadata metadata, string projectionName, string structureOrEntityName, string attributeName)
      {
         if (metadata == null)
         {
            throw new ArgumentNullException(nameof(metadata));
         }
         // Empty names cannot match anything, so null is returned instead of an error.
         if (String.IsNullOrEmpty(structureOrEntityName) || String.IsNullOrEmpty(attributeName))
         {
            return null;
         }
         // Entities and structures share one lookup, so either kind of name works here.
         RecordType recordType = metadata.GetRecordType(projectionName, structureOrEntityName);
         if (recordType == null)
         {
            return null;
         }
         // Null if the record type has no attribute of that name.
         return recordType.GetAttribute(attributeName);
      }

      #endregion

      /// <summary>
      /// Member is expected non-null, as the Member remarks promise; this constructor does not
      /// check it.
      /// </summary>
      internal AttributeInfo(IMetadata metadata, RecordType recordType, string name, CpiAttribute cpiAttribute, IMetaDataMember member)
      {
         _metadata = metadata;
         this.RecordType = recordType;
         Name = name;
         CpiAttribute = cpiAttribute;
         Member = member;
      }
   }
}
