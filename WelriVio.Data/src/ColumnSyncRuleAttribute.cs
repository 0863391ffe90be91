/*
 * Repeatable class-level attribute that assigns a SyncRule to a named property of a given row
 * type.
 */
using System;
using WelriVio.Database;

namespace WelriVio.Data
{
   [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
   public sealed class ColumnSyncRuleAttribute : Attribute
   {
      public ColumnSyncRuleAttribute()
      {
      }

      public Type RowType { get; set; }
      public string PropertyName { get; set; }
      public SyncRule Sync { get; set; }
   }
}
