/*
 * Delete statement spec: target table, where elements and a Top row count.
 */
using System.Collections.Generic;

namespace WelriVio.Database
{
   public interface IDeleteSpec : ISqlSpec
   {
      int Top { get; }
      string TableName { get; }
      IEnumerable<IWhereElement> Where { get; }
   }
}
