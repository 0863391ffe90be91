/*
 * Mapping model of a context type: resolves table metadata by row type or table name, enumerates
 * every table and its name, and lists the relations of a table.
 */
using System;
using System.Collections.Generic;

namespace WelriVio.Database
{
   public interface IMetaModel
   {
      Type ContextType { get; }
      MappingSource Source { get; }
      string GetTableName( Type rowType );
      IMetaTable GetTable( Type rowType );
      IMetaTable GetTable( string tableName );
      IEnumerable<IMetaTable> GetTables();
      IEnumerable<string> GetTableNames();
      IEnumerable<IMetaRelation> GetRelations( IMetaTable table );
   }
}
