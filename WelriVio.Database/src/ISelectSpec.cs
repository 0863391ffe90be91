/*
 * Full select statement description: columns, source table, joins, where elements, group-by
 * columns and ordering, plus a Distinct flag, written out through IWriteSql.
 */
using System.Collections.Generic;

namespace WelriVio.Database
{
   public interface ISelectSpec : ISqlSpec
   {
      bool Distinct { get; }
      IEnumerable<ISelectColumnSpec> Columns { get; }
      ITableSpec From { get; }
      IEnumerable<IJoinSpec> Joins { get; }
      IEnumerable<IWhereElement> Where { get; }
      IEnumerable<IAliasedColumnSpec> GroupBy { get; }
      IOrderBy OrderBy { get; }
   }
}
