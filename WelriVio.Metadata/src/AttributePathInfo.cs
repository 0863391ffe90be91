using System;
using WelriVio.Data;
using WelriVio.Database;

namespace WelriVio.Metadata
{
   /// <summary>
   /// This class represents an attribute path used in the projection.
   /// An attribute path in an attribute that resides outside the structure or entity.
   /// </summary>
   public sealed class AttributePathInfo
   {
      #region Properties

      /// <summary>
      /// Gets the referece name
      /// </summary>
      public string RefName { get; }


      /// <summary>
      /// Gets the name of the attribute.
      /// </summary>
      public string AttributeName
      {
         get
         {
            return Attribute.Name;
         }
      }


      /// <summary>
      /// Gets the attribute.
      /// </summary>
      public AttributeInfo Attribute { get; }


      /// <summary>
      /// Gets the IM metadata member for the attribute.
      /// </summary>
      /// <remarks>
      /// This property is guaranteed to be non-null.
      /// </remarks>
      public IMetaDataMember Member
      {
         get
         {
            return Attribute.Member;
         }
      }


      /// <summary>
      /// Gets the attribute path as a string in the form "ReferenceName.AttributeName".
      /// </summary>
      public string Path
      {
         get
         {
            if (RefName == null)
               return AttributeName;
            return RefName + "." + AttributeName;
         }
      }

      #endregion

      #region Get

      /// <summary>
      /// Gets the metadata information for an attribute path that is in the form "ReferenceName.AttributeName".
      /// The attribute can belong to structure or an entity.
      /// </summary>
      public static AttributePathInfo Get(IMetadata metadata, string projectionName, string structureOrEntityName, string attributePath)
      {
         if (metadata == null)
         {
            throw new ArgumentNullException(nameof(metadata));
         }
         // Null inputs give null; empty ones are also turned away by the path and attribute
         // lookups.
         if (structureOrEntityName == null || attributePath == null)
         {
            return null;
         }
         AttributePath path = AttributePath.Create(attributePath);
         if (path == null)
         {
            return null;
         }

         // Get the attribute
         AttributeInfo attributeInfo = null;
         if (path.RefName == null)
         {
            attributeInfo = AttributeInfo.Get(metadata, projectionName, structureOrEntityName, path.AttributeName);
         }
         else
         {
            // A reference name is resolved against the owning record type, and the attribute is
            // then looked up on the reference target.
            var reference = metadata.FindReference(projectionName, structureOrEntityName, path.RefName);
            if (reference != null)
            {
               attributeInfo = AttributeInfo.Get(metadata, projectionName, reference.Target, path.AttributeName);
            }
         }
         // Null covers an unknown reference and an unknown attribute alike.
         if (attributeInfo != null)
         {
            return new AttributePathInfo(path, attributeInfo);
         }
         return null;
      }

      #endregion

      #region Constructors

      private AttributePathInfo(AttributePath attributePath, AttributeInfo attribute)
      {
         RefName = attributePath.RefName;
         Attribute = attribute;
      }

      /// <summary>
      /// Unlike Path, this uses the column name of the member rather than the attribute name.
      /// </summary>
      public override string ToString()
      {
         if (RefName != null)
         {
            return RefName + "." + Member.ColumnName;
         }
         return Member.ColumnName;
      }

      #endregion
   }
}
