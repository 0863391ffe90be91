/*
 * Record type backed by a structure definition rather than an entity. Attribute lookups go to the
 * structure's attribute map and return null for unknown names.
 */
using WelriVio.Metadata.Cpi;
using System;

namespace WelriVio.Metadata
{
   public sealed class StructureInfo : RecordType
   {
      public CpiStructure CpiStructure { get; }


      public static StructureInfo Get(IMetadata metadata, String projectionName, String structureName)
      {
         // The as cast yields null when the named record type is not a StructureInfo.
         return RecordType.Get(metadata, projectionName, structureName) as StructureInfo;
      }

      internal StructureInfo(IMetadata metadata,
                              String projectionName,
                              CpiStructure structure,
                              String name)
                        : base(metadata, projectionName, name)
      {
         CpiStructure = structure;
      }

      public override bool IsEntity => false;

      protected override CpiAttribute GetCpiAttribute(String attributeName)
      {
         if (CpiStructure.Attributes.TryGetValue(attributeName, out CpiAttribute result))
            return result;
         else
            return null;
      }
   }
}
