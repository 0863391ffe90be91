/*
 * Extends the schema with a table or a single column described by a row type.
 */
using System;

namespace WelriVio.Database
{
   public interface IDbSchemaUpdater
   {
      void AddTable( Type rowType );
      void AddColumn( Type rowType, string propertyName );
   }
}
