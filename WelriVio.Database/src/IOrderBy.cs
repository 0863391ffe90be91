/*
 * Sequence of sort columns that also carries Offset and Limit for paging.
 */
using System.Collections.Generic;

namespace WelriVio.Database
{
   public interface IOrderBy : IEnumerable<ISortColumnSpec>, IWriteSql
   {
      int Offset { get; }
      int Limit { get; }
   }
}
