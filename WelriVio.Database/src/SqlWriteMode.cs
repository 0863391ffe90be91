/*
 * Mode passed to WriteSql that selects which SQL fragment to emit; Normal aliases Column.
 */
namespace WelriVio.Database
{
   public enum SqlWriteMode
   {
      Column,
      SelectColumn,
      SortColumn,
      ColumnValue,
      ColumnAssign,
      WhereElement,
      Statement,
      Normal = Column
   }
}
