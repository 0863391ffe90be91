using System.Collections.Generic;

namespace WelriVio.Database
{
   /// <summary>
   /// A relation from Columns of Table to ReferencedColumns of ReferencedTable, paired by position.
   /// An object connection has no referenced table: its two columns hold the logical unit and the
   /// key-ref.
   /// </summary>
   public interface IMetaRelation
   {
      RelationType RelationType { get; }
      IMetaTable Table { get; }
      IEnumerable<IMetaDataMember> Columns { get; }
      IMetaTable ReferencedTable { get; }
      IEnumerable<IMetaDataMember> ReferencedColumns { get; }
      string ReferenceName { get; }
   }
}
