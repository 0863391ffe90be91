using System;

namespace WelriVio.Data
{
	///<summary>
	/// Add this attribute to a Table class to explicitly declare a db index
	///</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class IndexAttribute : Attribute
	{

		/// <summary>
		/// Declare one attribute per index. AllowMultiple permits several on a single table class.
		/// </summary>
		public IndexAttribute()
        {
		}

		///<summary>
		/// The index name.  Can be omitted in most circumstances when columns are specified.
		///</summary>
		public string Name { get; set; }

		///<summary>
		/// A list of the column names.  Multiple names are separated by commas.
		///</summary>
		public string Columns { get; set; }

		///<summary>
		/// Create the index as a UNIQUE index
		///</summary>
		public bool Unique { get; set; }
	}
}
