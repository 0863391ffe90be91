/*
 * Repeatable class-level attribute that pairs a row type and property name with a column name.
 */
using System;

namespace WelriVio.Data
{
   [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
   public sealed class ColumnNameAttribute : Attribute
   {
      public ColumnNameAttribute()
      {
      }

      public Type RowType { get; set; }
      public string PropertyName { get; set; }
      public string ColumnName { get; set; }
   }
}
