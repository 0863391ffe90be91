/*
 * Class attribute giving a table name and class; System is a boolean view onto Class.
 */
using System;
using WelriVio.Database;

namespace WelriVio.Data
{
   [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
   public sealed class TableAttribute : Attribute
   {
	  public string Name { get; set; }

	  public MetaTableClass Class { get; set; } = MetaTableClass.Table;

	  public bool System
	  {
		 get => Class == MetaTableClass.SystemTable;
		 // Setting false always resets Class to Table, even if Class held some other value before.
		 set => Class = value ? MetaTableClass.SystemTable : MetaTableClass.Table;
	  }
   }
}
