using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using WelriVio.Localization;
using WelriVio.Utility;

namespace WelriVio.Database
{
	/// <summary>
	/// This class provides methods to update the schema without regenerating the database definition classes.
	/// </summary>
	public sealed class DbSchemaUpdater : IDbSchemaUpdater
	{
		/// <summary>
		/// Position of the column-name field in each row returned by the table-info query that
		/// BuildTableInfoDdl builds.
		/// </summary>
		private const int TableInfoColumnNameIndex = 1;

		private readonly DbCommand _command;
		private readonly SqlBuilder _builder;
		private readonly IMetaModel _model;

		private DbSchemaUpdater(DbCommand command, SqlBuilder builder, IMetaModel model)
		{
			_command = command;
			_builder = builder;
			_model = model;
		}

		public static IDbSchemaUpdater Create(DbCommand command, SqlBuilder builder, IMetaModel model)
		{
			return new DbSchemaUpdater(command, builder, model);
		}

		/// <summary>
		/// Creates a table in the database.
		/// </summary>
		/// <param name="rowType">Table type whose associated table will be added</param>
		public void AddTable(Type rowType)
		{
			if (rowType == null)
			{
				throw new ArgumentNullException("rowType");
			}

			// GetTable yields null for a type the model does not map, so that case is reported
			// here against rowType.
			var mTable = _model.GetTable(rowType);
			if (mTable == null)
			{
				throw new ArgumentException(string.Format("Unable to find metatable for {0}. Schema cannot be updated.", rowType), "rowType");
			}

			// No existence check is made here, unlike AddColumn; the create script runs as built.
			var ddls = _builder.BuildDdl(new[] { mTable }, DdlChoice.CreateScript);
			DdlStatement.Execute(_command, ddls);
		}

		/// <summary>
		/// Creates a column in the specified table if it does not exist.
		/// </summary>
		/// <param name="rowType">Type of the table to which the column belongs</param>
		/// <param name="propertyName">Name of the column </param>
		public void AddColumn(Type rowType, string propertyName)
		{
			if (rowType == null)
			{
				throw new ArgumentNullException("rowType");
			}

			if (propertyName == null)
			{
				throw new ArgumentNullException("propertyName");
			}

			var mTable = _model.GetTable(rowType);
			if (mTable == null)
			{
				throw new ArgumentException(string.Format("Unable to find metatable for {0}. Schema cannot be updated.", rowType), "rowType");
			}

			var column = mTable.FindMemberByPropertyName(propertyName);
			if (column == null)
			{
				throw new ArgumentException(string.Format("Unable to find member {0} for {1}. Schema cannot be updated.", propertyName, rowType), "propertyName");
			}

			// Checked first so that a repeated call for the same column adds nothing.
			if (!ColumnDoesExist(mTable, column))
			{
				var ddls = _builder.BuildAddColumnDdl(mTable, column);
				DdlStatement.Execute(_command, ddls);
			}
		}

		/// <summary>
		/// Reads the live schema, not the metamodel, and compares names exactly and
		/// case-sensitively against ColumnName. Parameters are cleared because _command is shared
		/// with other statements.
		/// </summary>
		private bool ColumnDoesExist(IMetaTable table, IMetaDataMember member)
		{
			_command.Parameters.Clear();
			_command.CommandText = _builder.BuildTableInfoDdl(table);

			using (DbDataReader reader = _command.ExecuteReader())
			{
				while (reader.Read())
				{
					if (reader.GetString(TableInfoColumnNameIndex) == member.ColumnName)
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
