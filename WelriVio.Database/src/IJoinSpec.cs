/*
 * Join clause: its kind, the joined table and the column pairs linking it.
 */
using System.Collections.Generic;

namespace WelriVio.Database
{
   public interface IJoinSpec : IWriteSql
   {
      EJoinType JoinType { get; }
      ITableSpec Table { get; }
      IEnumerable<IJoinColumn> JoinColumns { get; }
   }
}
