/*
 * Index metadata: name, member columns and whether values must be unique.
 */
using System.Collections.Generic;

namespace WelriVio.Database
{
   public interface IMetaIndex
   {
      string IndexName { get; }
      IEnumerable<IMetaDataMember> Columns { get; }
      bool Unique { get; }
   }
}
