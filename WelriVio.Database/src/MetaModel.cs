using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WelriVio.Localization;
using WelriVio.Utility;

namespace WelriVio.Database
{
	/// <summary>
	///   Abstract implementation of <see cref="IMetaModel"/>.
	/// </summary>
	public abstract class MetaModel : IMetaModel
	{
		/// <summary>
		/// Tables are cached by name, so all row types that GetTableName maps to one name share one
		/// IMetaTable.
		/// </summary>
		private LockedDictionary<string, IMetaTable> m_tables;
		private LockedDictionary<IMetaTable, IEnumerable<IMetaRelation>> m_relations;

		/// <summary>
		///   Gets the context type.
		/// </summary>
		public Type ContextType { get; private set; }

		public abstract MappingSource Source { get; }

		/// <summary>
		///   Initializes a new instance of the <see cref="MetaModel"/> class.
		/// </summary>
		/// <param name="contextType">Type of the owning data context class.</param>
		protected MetaModel(Type contextType)
		{
			if (contextType == null)
			{
				throw new ArgumentNullException("contextType");
			}

			ContextType = contextType;
			m_tables = new LockedDictionary<string, IMetaTable>();
			m_relations = new LockedDictionary<IMetaTable, IEnumerable<IMetaRelation>>();
		}

		/// <summary>
		///   Implements <see cref="IMetaModel.GetTable(Type)" />.
		/// </summary>
		/// <param name="rowType"> The table type. </param>
		/// <returns> The IMetaTable instance describing the table, or null if the type is not found. </returns>
		public IMetaTable GetTable(Type rowType)
		{
			if (rowType == null)
			{
				throw new ArgumentNullException("rowType");
			}

			string name = GetTableName(rowType);
			// An unmapped type gives null without touching the table cache.
			return name == null ? null : GetTable(name);
		}

		/// <summary>
		///   Implements <see cref="IMetaModel.GetTable(String)" />.
		/// </summary>
		/// <param name="tableName"> Name of the table. </param>
		/// <returns> The IMetaTable instance describing the table, or null if the name is not found. </returns>
		public IMetaTable GetTable(string tableName)
		{
			return m_tables.GetOrAdd(tableName, CreateTable);
		}

		/// <summary>
		///   Implements <see cref="IMetaModel.GetTables()" />.
		/// </summary>
		/// <returns> An IEnumerable that when enumerated returns all of the IMetaTables. </returns>
		public IEnumerable<IMetaTable> GetTables()
		{
			// Null from GetTableNames is passed on as null, not as an empty sequence.
			IEnumerable<string> tableNames = this.GetTableNames();
			if (tableNames == null)
			{
				return null;
			}
			// Names that CreateTable does not recognise are dropped. ToArray makes every table
			// lookup happen now and returns a snapshot that does not follow later cache changes.
			return tableNames.Select(this.GetTable).Where(x => x != null).ToArray();
		}

		/// <summary>
		///   Implements <see cref="IMetaModel.GetRelations(IMetaTable)" />.
		/// </summary>
		/// <param name="table"> The IMetaTable instance describing the table of interest. </param>
		/// <returns> An IEnumerable that when enumerated returns all of the IMetaRelations that apply to the specified table. </returns>
		public IEnumerable<IMetaRelation> GetRelations(IMetaTable table)
		{
			// Cached per table object; GetTable hands back the cached instance for a name, so
			// passing its result reuses the stored relations.
			return m_relations.GetOrAdd(table, CreateRelations);
		}

		/// <summary>
		/// Base default: no view select spec unless a derived model overrides this.
		/// </summary>
		public virtual ISelectSpec CreateViewSelectSpec(IMetaTable table)
		{
			return null;
		}

		/// <summary>
		///   When implemented gets the corresponding the table name given the row (also known as entity or table) type.
		/// </summary>
		/// <param name="rowType"> The type of table object or entity. </param>
		/// <returns> The table name, which may or may not be the same as the type name, or null if the rowType was not recognised. </returns>
		public abstract string GetTableName(Type rowType);

		/// <summary>
		///   When implemented gets the server's view of all of the table names (e.g. WBS\ProjectDatabase\ChildObject).
		/// </summary>
		/// <returns> An IEnumerable that when enumerated returns all of the server's table names. </returns>
		public abstract IEnumerable<string> GetTableNames();

		/// <summary>
		///   When implemented provides the table meta data object given its name.
		/// </summary>
		/// <param name="tableName"> Name of the table of interest. </param>
		/// <returns> The IMetaTable for the table or null if the name was not recognised. </returns>
		protected abstract IMetaTable CreateTable(string tableName);

		/// <summary>
		///   When implemented provides the relations for the table defined by the meta table.
		/// </summary>
		/// <param name="table"> The meta table of interest. </param>
		/// <returns> An IEnumerable that when enumerated returns all of the relations for the specified table. </returns>
		protected abstract IEnumerable<IMetaRelation> CreateRelations(IMetaTable table);
	}
}
