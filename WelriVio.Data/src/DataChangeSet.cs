/*
 * Records which tables changed, and which row ids within each, as a set of ids per table object. A
 * table can be recorded with no rows: it still counts for table-level queries but matches no row
 * id. Change sets can be merged, filled from rows through a meta model, and queried by table, row
 * type, classification or row id.
 */
using System.Collections.Generic;
using System.Linq;
using WelriVio.Database;
using System;

namespace WelriVio.Data
{
   public class DataChangeSet
   {
      public IEnumerable<IMetaTable> EffectedTables
      {
         get
         {
            return _rows.Keys;
         }
      }

      public bool IsEmpty
      {
         get
         {
            return !EffectedTables.Any();
         }
      }

      public void AddTable(IMetaTable table)
      {
         HashSet<long> rowIds;
         if (!_rows.TryGetValue(table, out rowIds))
         {
            // An existing set is left untouched, so row ids already recorded for the table are
            // kept.
            _rows[table] = new HashSet<long>();
         }
      }

      public void AddRow(IMetaTable table, long rowId)
      {
         HashSet<long> rowIds;
         if (!_rows.TryGetValue(table, out rowIds))
         {
            rowIds = new HashSet<long>();
            _rows[table] = rowIds;
         }
         // HashSet ignores duplicates, so adding the same id twice records it once.
         rowIds.Add(rowId);
      }

      public void ClearRows()
      {
         _rows.Clear();
      }

      /// <summary>
      /// Gives one (table name, row id) pair per recorded id; tables recorded without rows add
      /// nothing to the list.
      /// </summary>
      public List<Tuple<string, long>> GetChangedRowIds()
      {
         var list = new List<Tuple<string, long>>();
         foreach (var pair in _rows)
         {
            foreach (var x in pair.Value)
            {
               list.Add(new Tuple<string, long>(pair.Key.TableName, x));
            }
         }
         return list;
      }

      public bool HasChanges(MetaTableClass tableClass)
      {
         return EffectedTables.Any(x => x.Classification.IsSet(tableClass));
      }

      public bool HasChanges<T>()
      {
         return HasChanges(typeof(T));
      }

      public bool HasChanges(Type rowType)
      {
         // Matches the exact row type only, by equality on RowType.
         return EffectedTables.FirstOrDefault(x => x.RowType == rowType) != null;
      }

      public bool HasChanges(IMetaTable table)
      {
         return _rows.ContainsKey(table);
      }

      public bool HasChanges<T>(long rowId)
      {
         return HasChanges(typeof(T), rowId);
      }

      public bool HasChanges(Type rowType, long rowId)
      {
         // Uses the first recorded table whose RowType equals the given type.
         var table = EffectedTables.FirstOrDefault(x => x.RowType == rowType);
         return table != null && HasChanges(table, rowId);
      }

      public bool HasChanges(IMetaTable table, long rowId)
      {
         HashSet<long> set;
         if (!_rows.TryGetValue(table, out set))
         {
            return false;
         }
         return set.Contains(rowId);
      }

      public void AddChangeSet(DataChangeSet changeSet)
      {
         foreach (var pair in changeSet._rows)
         {
            // Calling AddTable first carries over tables the other set recorded without any rows.
            AddTable(pair.Key);
            foreach (var id in pair.Value)
            {
               AddRow(pair.Key, id);
            }
         }
      }

      public void AddRows(IMetaModel metaModel, IEnumerable<RowBase> rows)
      {
         foreach (var row in rows)
         {
            AddRow(metaModel, row);
         }
      }

      public void AddRow(IMetaModel metaModel, RowBase row)
      {
         var table = metaModel.GetTable(row.GetType());
         // When the model returns no table for the row's type, the row is skipped.
         if (table != null)
         {
            AddRow(table, row.RowId);
         }
      }

      private Dictionary<IMetaTable, HashSet<long>> _rows = new Dictionary<IMetaTable, HashSet<long>>();
   }
}
