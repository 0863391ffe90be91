/*
 * Update statement spec: target table, assigned columns and where elements limiting the rows.
 */
using System.Collections.Generic;

namespace WelriVio.Database
{
   public interface IUpdateSpec : ISqlSpec
   {
      string TableName { get; }
      IEnumerable<IColumnUpdateSpec> Columns { get; }
      IEnumerable<IWhereElement> Where { get; }
   }
}
