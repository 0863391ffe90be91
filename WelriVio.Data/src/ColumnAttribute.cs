/*
 * Attribute placed once on a property or field to describe its database column: name, storage,
 * size and scale, key and format settings, and whether the column is written on insert and update.
 */
using System;
using WelriVio.Database;

namespace WelriVio.Data
{
   [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
   public sealed class ColumnAttribute : Attribute
   {
      public ColumnAttribute()
      {
         // Insert and update start enabled; every other setting starts at its type's default until
         // set.
         Insertable = true;
         Updateable = true;
      }

      public string Name { get; set; }
      public string Storage { get; set; }
      public int MaxLength { get; set; }
      public int Scale { get; set; }
      public bool PrimaryKey { get; set; }
      public bool ServerPrimaryKey { get; set; }
      public bool AutoIncrement { get; set; }
      public bool Mandatory { get; set; }
      public TextFormats TextFormat { get; set; }
      public DateFormats DateFormat { get; set; }
      public NumberFormat NumberFormat { get; set; }
      public bool Insertable { get; set; }
      public bool Updateable { get; set; }
   }
}
