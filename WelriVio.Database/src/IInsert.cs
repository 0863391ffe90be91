using System.Collections.Generic;

namespace WelriVio.Database
{
   public interface IInsertBase
   {
      string TableName { get; }
      // This is the column where the identity value should be output
      // This can be null if no identity value expected
      string IdentityColumn { get; }
   }
   public interface IInsertSpec : ISqlSpec, IInsertBase
   {
      IEnumerable<IColumnUpdateSpec> Columns { get; }
      /// <summary>
      /// UpsertUniqueColumns names the columns that identify an existing row when upserting.
      /// </summary>
      IEnumerable<string> UpsertUniqueColumns { get; }
      IUpdateSpec ToUpdate();
      IInsertSpec ToInsert();
   }
 }
