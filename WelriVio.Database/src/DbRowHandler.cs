using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Localization;
using WelriVio.Utility;

namespace WelriVio.Database
{
    /// <summary>
    /// Provides generic methods for SQL operations on a single row to and from the underlying data source.
    /// </summary>
    public class DbRowHandler
    {
        #region Nested Types

        /// <summary>
        /// Controls which columns an SQL operation can refer to.
        /// </summary>
        [Flags]
        protected enum ColumnChoice
        {
            /// <summary>
            /// Neither key nor non-key columns.
            /// </summary>
            None = 0,
            /// <summary>
            /// Non-key columns only.
            /// </summary>
            NonKeys = 1,
            /// <summary>
            /// Key columns only.
            /// </summary>
            Keys = 2,
            /// <summary>
            /// All columns.
            /// </summary>
            All = NonKeys | Keys,
            /// <summary>
            /// No auto-increment columns.
            /// </summary>
            NoAutoIncrement = 4,
            /// <summary>
            /// No auto-increment keys.
            /// </summary>
            NoAutoIncrementKeys = NoAutoIncrement | Keys,
            /// <summary>
            /// No auto-increment column or column key columns.
            /// </summary>
            NoAutoIncrementAll = NoAutoIncrement | Keys | NonKeys,
        }

        #endregion Nested Types

        #region Constructors

        /// <summary>
        /// Construct an instance of DbRowHandler.
        /// </summary>
        /// <param name="command">Prepared database command.</param>
        /// <param name="table">Row meta-data for source or destination object.</param>
        /// <param name="builder">SQL builder.</param>
        public DbRowHandler(DbCommand command, IMetaTable table, SqlBuilder builder)
            : this(command, table, builder, null, null)
        {
        }

        /// <summary>
        /// Construct an instance of DbRowHandler.
        /// </summary>
        /// <param name="command">Command supporting sql operations for this row.</param>
        /// <param name="table">Row meta-data for source or destination object.</param>
        /// <param name="builder">SQL builder.</param>
        /// <param name="accessor">Get or set column values.</param>
        public DbRowHandler(DbCommand command, IMetaTable table, SqlBuilder builder, IAccessValue accessor)
            : this(command, table, builder, accessor, null)
        {
        }

        /// <summary>
        /// Construct an instance of DbRowHandler.
        /// </summary>
        /// <param name="command">Command supporting sql operations for this row.</param>
        /// <param name="table">Row meta-data for source or destination object.</param>
        /// <param name="builder">SQL builder.</param>
        /// <param name="accessor">Get or set column values.</param>
        /// <param name="key">Key to use for uniqueness in this row - defaults to unique key in meta-data.</param>
        public DbRowHandler(DbCommand command, IMetaTable table, SqlBuilder builder, IAccessValue accessor,
            IEnumerable<IMetaDataMember> key)
        {
            if (command == null)
            {
                throw (new ArgumentNullException("command"));
            }

            if (table == null)
            {
                throw (new ArgumentNullException("table"));
            }

            if (builder == null)
            {
                throw (new ArgumentNullException("builder"));
            }

            // Every handler shares the caller's command, so each operation has to restore its own
            // command text and parameter set before it executes.
            Command = command;
            Builder = builder;
            TableName = table.TableName;
            Table = table;
            // With no accessor given, a RowValueAccessor is used, so m_accessor is never null in
            // the rest of the class.
            m_accessor = accessor ?? (new RowValueAccessor());
            m_autoIncrement = table.AutoIncrement();
            // The key is settled before m_nonKey because non-key columns are defined as every data
            // member that is neither auto-increment nor part of this key.
            m_key = GetKey(table, key, m_autoIncrement);
            // Auto-increment columns never appear among the non-key columns, so the only way they
            // are written or read is through the key or the identity select.
            m_nonKey = table.DataMembers.Where(x => !x.AutoIncrement && !m_key.Contains(x)).ToArray();
            // An identity select column is only added when the auto-increment column is not
            // already part of the key, so the same identity is never selected twice.
            if (m_autoIncrement != null && !m_key.Contains(m_autoIncrement))
            {
                m_idSelectColumn = ColumnSpec.CreateSelect(m_autoIncrement.ColumnName);
            }

            // Parameters are stored by column index and reused by every cached command text; a
            // column's parameter is created once and then only gets new values.
            m_parameters = new Dictionary<int, DbParameter>();
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Command for performing operations on this handler table.
        /// </summary>
        public DbCommand Command { get; private set; }

        /// <summary>
        /// Key used for uniqueness in this row.
        /// </summary>
        public IEnumerable<IMetaDataMember> Key
        {
            get
            {
                return m_key;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Update an existing row in this row's table.
        /// </summary>
        /// <param name="row">Object containing new row data.</param>
        /// <returns>True if the row exists and was updated.</returns>
        public bool Update(object row)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            if (ChooseColumns(ColumnChoice.Keys).Any() == false)
            {
                throw new InvalidOperationException("No unique key for row update");
            }

            // The cached update text is only reused when the accessor always finds every value.
            // Otherwise each row may have a different set of found columns, so the SET list and
            // its SQL are rebuilt on every call.
            if (!m_accessor.AlwaysFound || string.IsNullOrEmpty(m_updateCommand))
            {
                var spec = SqlSpec.CreateUpdate(TableName, UpdateColumns(row, ColumnChoice.NonKeys, false),
                    WhereClause(row));
                m_updateCommand = CreateCommand(ColumnChoice.All, spec);
            }
            else
            {
                // The parameters are rebound before the text is set, so the command never runs the
                // cached SQL against parameters left over from another operation.
                SetCommandParameters(ColumnChoice.All);
                Command.CommandText = m_updateCommand;
                SetParameterValues(row, ColumnChoice.Keys, false);
                SetParameterValues(row, ColumnChoice.NonKeys, false);
            }

            var updated = (Command.ExecuteNonQuery() > 0);
            // After an update, the identity is read back only when the row's identity is still
            // zero. GetIdentity returns -1 when there is no value or the type is unsupported, so
            // those rows are skipped.
            if (updated && m_idSelectColumn != null && GetIdentity(row) == 0 && !m_accessor.ReadOnly)
            {
                object identity;
                if (string.IsNullOrEmpty(m_selectIdCommand))
                {
                    // With ColumnChoice.None the select list holds only m_idSelectColumn, which is
                    // not null at this point, so the query returns just the auto-increment value
                    // of the keyed row.
                    var spec = SqlSpec.CreateSelect(SelectColumns(ColumnChoice.None), TableSpec.Create(TableName), null,
                        WhereClause(row), null, null, false);
                    m_selectIdCommand = CreateCommand(ColumnChoice.Keys, spec);
                }
                else
                {
                    SetCommandParameters(ColumnChoice.Keys);
                    Command.CommandText = m_selectIdCommand;
                    SetParameterValues(row, ColumnChoice.Keys, false);
                }

                identity = Command.ExecuteScalar();
                if (identity != null)
                {
                    SetIdentity(row, ObjectConverter.ToLong(identity));
                }
            }

            return updated;
        }

        /// <summary>
        /// Insert a new row into this row's table.
        /// </summary>
        /// <param name="row">Object containing new row data.</param>
        public void Insert(object row)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            // The insert text is built once per handler. Unlike update, rows that lack a column
            // still get a parameter (insert = true), so the column list stays the same from row to
            // row.
            if (string.IsNullOrEmpty(m_insertCommand))
            {
                // Auto-increment key columns are left out so the database assigns them. The key
                // columns come before the non-key columns, and SetParameterValues must fill them
                // in the same order.
                var spec = SqlSpec.CreateInsert(TableName,
                    UpdateColumns(row, ColumnChoice.NoAutoIncrementKeys, true).Concat(
                        UpdateColumns(row, ColumnChoice.NonKeys, true)),
                    m_autoIncrement != null && !m_accessor.ReadOnly ? m_autoIncrement.ColumnName : null, null);
                m_insertCommand = CreateCommand(ColumnChoice.NoAutoIncrementAll, spec);
                if (m_autoIncrement != null && !m_accessor.ReadOnly)
                {
                    // Some builders need a separate statement to read the new identity. When one
                    // is returned, PerformInsert runs the insert first and then this statement.
                    m_scopeIdCommand = Builder.ScopeIdentityCommand(spec);
                }
            }
            else
            {
                SetCommandParameters(ColumnChoice.NoAutoIncrementAll);
                Command.CommandText = m_insertCommand;
                SetParameterValues(row, ColumnChoice.NoAutoIncrementKeys, true);
                SetParameterValues(row, ColumnChoice.NonKeys, true);
            }

            PerformInsert(row);
        }
        
        /// <summary>
        /// Update or Insert a row in this row's table, based upon its key.
        /// </summary>
        /// <param name="row">Object containing new row data.</param>
        public void Upsert(object row)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            if (ChooseColumns(ColumnChoice.Keys).Any() == false)
            {
                throw new InvalidOperationException("No unique key for row upsert");
            }

            // When the only key is the auto-increment column and the row has no identity yet, no
            // existing row can match it, so a plain insert is done.
            if (m_autoIncrement != null && !m_accessor.AlwaysFound &&
                ChooseColumns(ColumnChoice.NoAutoIncrementKeys).Any() == false)
            {
                object identity;
                if (!m_accessor.GetValue(m_autoIncrement, row, out identity) || identity == null)
                {
                    Insert(row);
                    return;
                }
            }

            // If the builder cannot express an upsert, an update is tried first and an insert
            // follows only when no row matched. Each of those calls builds or reuses its own
            // cached text.
            if (!Builder.SupportsUpsert)
            {
                if (!Update(row))
                {
                    Insert(row);
                }

                return;
            }

            if (string.IsNullOrEmpty(m_upsertCommand))
            {
                var spec = SqlSpec.CreateInsert(TableName,
                    UpdateColumns(row, ColumnChoice.NoAutoIncrementKeys, true).Concat(
                        UpdateColumns(row, ColumnChoice.NonKeys, true)),
                    m_autoIncrement != null && !m_accessor.ReadOnly ? m_autoIncrement.ColumnName : null,
                    ChooseColumns(ColumnChoice.Keys).Select(x => x.ColumnName));
                m_upsertCommand = CreateCommand(ColumnChoice.NoAutoIncrementAll, spec);
                if (m_autoIncrement != null && !m_accessor.ReadOnly)
                {
                    // This overwrites the identity statement that Insert stored. Both come from
                    // specs of the same table, but whichever of the two ran first is no longer the
                    // cached value.
                    m_scopeIdCommand = Builder.ScopeIdentityCommand(spec);
                }
            }
            else
            {
                SetCommandParameters(ColumnChoice.NoAutoIncrementAll);
                Command.CommandText = m_upsertCommand;
                SetParameterValues(row, ColumnChoice.NoAutoIncrementKeys, true);
                SetParameterValues(row, ColumnChoice.NonKeys, true);
            }

            PerformInsert(row);
        }
        
        /// <summary>
        /// Delete a row in this row's table, based upon its key.
        /// </summary>
        /// <param name="row">Object containing new row data.</param>
        /// <returns>True if the row existed and was deleted.</returns>
        public bool Delete(object row)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            if (ChooseColumns(ColumnChoice.Keys).Any() == false)
            {
                throw new InvalidOperationException("No unique key for row delete");
            }

            if (string.IsNullOrEmpty(m_deleteCommand))
            {
                var spec = SqlSpec.CreateDelete(TableName, WhereClause(row));
                m_deleteCommand = CreateCommand(ColumnChoice.Keys, spec);
            }
            else
            {
                SetCommandParameters(ColumnChoice.Keys);
                Command.CommandText = m_deleteCommand;
                SetParameterValues(row, ColumnChoice.Keys, false);
            }

            return Command.ExecuteNonQuery() > 0;
        }
        
        /// <summary>
        /// Select an existing row in this row's table, based upon its key, and update this row's columns with the new values.
        /// </summary>
        /// <param name="row">Object containing new row data.</param>
        /// <returns>True if the row exists and has been selected.</returns>
        public bool Select(object row)
        {
            var foundRow = false;
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            if (m_accessor.ReadOnly)
            {
                throw new InvalidOperationException("Cannot select with a read-only accessor");
            }

            if (ChooseColumns(ColumnChoice.Keys).Any() == false)
            {
                throw new InvalidOperationException("No unique key for row select");
            }

            if (string.IsNullOrEmpty(m_selectCommand))
            {
                var columns = SelectColumns(ColumnChoice.NonKeys);
                // If the table has no non-key columns and no identity select column, there is
                // nothing to read back, so selecting reduces to checking that the row exists.
                if (!columns.Any())
                {
                    return Exists(row);
                }

                var spec = SqlSpec.CreateSelect(columns, TableSpec.Create(TableName), null, WhereClause(row), null, null,
                    false);
                m_selectCommand = CreateCommand(ColumnChoice.Keys, spec);
            }
            else
            {
                SetCommandParameters(ColumnChoice.Keys);
                Command.CommandText = m_selectCommand;
                SetParameterValues(row, ColumnChoice.Keys, false);
            }

            using (var reader = Command.ExecuteReader())
            {
                if (reader.Read())
                {
                    // The reader's column order matches SelectColumns: the identity first if
                    // m_idSelectColumn is set, then the non-key columns. ReadRow relies on that
                    // order.
                    ReadRow(row, reader, ColumnChoice.NonKeys);
                    foundRow = true;
                }
            }

            return foundRow;
        }

        /// <summary>
        /// Test if a row exists, based upon its key.
        /// </summary>
        /// <param name="row">Object containing new row data.</param>
        /// <returns>True if the row exists.</returns>
        public bool Exists(object row)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            if (string.IsNullOrEmpty(m_existsCommand))
            {
                // The key check happens only when the text is first built. After that, WhereClause
                // and SetParameterValues reject a missing key value instead.
                if (ChooseColumns(ColumnChoice.Keys).Any() == false)
                {
                    throw new InvalidOperationException("No unique key for row select");
                }

                var spec = SqlSpec.CreateSelect(
                    new ISelectColumnSpec[]
                        {ColumnSpec.Create(Builder.AggregateAsterisk, null, null, EColumnFunction.CountFunction)},
                    TableSpec.Create(TableName), null, WhereClause(row), null, null, false);
                m_existsCommand = CreateCommand(ColumnChoice.Keys, spec);
            }
            else
            {
                SetCommandParameters(ColumnChoice.Keys);
                Command.CommandText = m_existsCommand;
                SetParameterValues(row, ColumnChoice.Keys, false);
            }

            // The count is converted to long, so providers that return COUNT as any integer type
            // are accepted.
            return (ObjectConverter.ToLong(Command.ExecuteScalar()) > 0);
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Create a command using an SQL spec, generating parameters from the specified ones.    
        /// </summary>
        /// <param name="choice">Columns to use for new command.</param>
        /// <param name="spec">Spec to compile.</param>
        /// <returns>SQL command text.</returns>
        protected string CreateCommand(ColumnChoice choice, ISqlSpec spec)
        {
            // SetCommandParameters runs first so the builder is told whether parameters for these
            // columns already exist or must be created. The parameters it returns are then
            // recorded by value index for reuse.
            var parameterUsage = SetCommandParameters(choice);
            foreach (var parameter in Builder.BuildSql(Command, spec, parameterUsage))
            {
                m_parameters[parameter.ValueIndex] = parameter;
            }

            return Command.CommandText;
        }

        /// <summary>
        /// Perform an SQL command for an inserting a row.
        /// </summary>
        /// <param name="row">Object containing new row data.</param>
        protected void PerformInsert(object row)
        {
            if (m_autoIncrement != null && !m_accessor.ReadOnly)
            {
                // When a separate identity statement exists, the insert runs as a non-query and
                // the command text is switched, so the ExecuteScalar below reads the identity.
                // Otherwise the insert text itself returns the identity.
                if (string.IsNullOrEmpty(m_scopeIdCommand) == false)
                {
                    Command.ExecuteNonQuery();
                    Command.CommandText = m_scopeIdCommand;
                }

                var identity = Command.ExecuteScalar();
                if (identity != null)
                {
                    SetIdentity(row, ObjectConverter.ToLong(identity));
                }
            }
            else
            {
                Command.ExecuteNonQuery();
            }
        }
        #endregion Protected Methods

        #region Protected Properties

        /// <summary>
        /// SQL command builder.
        /// </summary>
        protected SqlBuilder Builder { get; private set; }

        /// <summary>
        /// Name of underlying database table making up this row.
        /// </summary>
        protected string TableName { get; private set; }

        /// <summary>
        /// Meta data describing this row.
        /// </summary>
        protected IMetaTable Table { get; private set; }

        #endregion Protected Properties

        #region Private Methods

        /// <summary>
        /// Get the identity of a row.
        /// </summary>
        /// <param name="row">Object containing row data.</param>
        /// <returns>Autoincremented identity from database.</returns>
        protected long GetIdentity(object row)
        {
            object identity;
            if (row != null && m_autoIncrement != null && m_accessor.GetValue(m_autoIncrement, row, out identity) &&
                identity != null)
            {
                // Only Int32 and Int64 identity columns are supported. Any other type falls
                // through to -1, the same as a missing value.
                switch (TypeHelper.GetTypeCode(m_autoIncrement.ColumnType))
                {
                    case WelriVio.Utility.TypeCode.Int32:
                        return (int) identity;
                    case WelriVio.Utility.TypeCode.Int64:
                        return (long) identity;
                }
            }

            return -1;
        }

        /// <summary>
        /// Set the identity of a row.
        /// </summary>
        /// <param name="row">Object containing row data.</param>    
        /// <param name="id">New identity value.</param>
        protected void SetIdentity(object row, long id)
        {
            if (row != null && m_autoIncrement != null)
            {
                switch (TypeHelper.GetTypeCode(m_autoIncrement.ColumnType))
                {
                    // The long is narrowed for Int32 columns; a value above int.MaxValue is
                    // truncated because the cast is unchecked by default.
                    case WelriVio.Utility.TypeCode.Int32:
                        m_accessor.SetValue(m_autoIncrement, row, (int)id);
                        break;
                    case WelriVio.Utility.TypeCode.Int64:
                        m_accessor.SetValue(m_autoIncrement, row, id);
                        break;
                }
            }
        }

        /// <summary>
        /// Read row data from an off a data reader and update this row's properties.
        /// </summary>
        /// <param name="row">Object to update with new data.</param>
        /// <param name="reader">Data reader to read new row data from.</param>
        /// <param name="choice">Choice of columns to update in this row.</param>
        protected void ReadRow(object row, DbDataReader reader, ColumnChoice choice)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            var index = 0;
            // The identity is read from position 0 whenever m_idSelectColumn is set, which matches
            // SelectColumns always putting that spec first.
            if (m_idSelectColumn != null)
            {
                SetIdentity(row, ObjectConverter.ToLong(reader.GetValue(index)));
                ++index;
            }

            foreach (var column in ChooseColumns(choice))
            {
                m_accessor.SetValue(column, row, column.ConvertValue(reader.GetValue(index)));
                ++index;
            }
        }

        /// <summary>
        /// Read row data from an off a data reader and update this row's properties.
        /// </summary>
        /// <param name="row">Object to update with new data.</param>
        /// <param name="reader">Data reader to read new row data from.</param>
        /// <param name="columns">Columns defining the order that they appear within the data reader.</param>
        protected void ReadRow(object row, DbDataReader reader, IEnumerable<IMetaDataMember> columns)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            var index = 0;
            foreach (var metaColumn in columns)
            {
                // Auto-increment columns go through SetIdentity so the long from the reader is
                // narrowed to the column's int or long type.
                if (ReferenceEquals(metaColumn, m_autoIncrement))
                {
                    SetIdentity(row, ObjectConverter.ToLong(reader.GetValue(index)));
                }
                else
                {
                    m_accessor.SetValue(metaColumn, row, metaColumn.ConvertValue(reader.GetValue(index)));
                }

                ++index;
            }
        }

        /// <summary>
        /// Choose columns to include in an SQL operation.
        /// </summary>
        /// <param name="choice">Columns to include in SQL operation.</param>
        /// <returns>Selected columns.</returns>
        protected IEnumerable<IMetaDataMember> ChooseColumns(ColumnChoice choice)
        {
            IEnumerable<IMetaDataMember> columns = null;
            // NoAutoIncrement only filters key columns. Non-key columns never contain
            // auto-increment members, so no filtering is needed for them.
            if ((choice & ColumnChoice.Keys) == ColumnChoice.Keys)
            {
                columns = ((choice & ColumnChoice.NoAutoIncrement) == ColumnChoice.NoAutoIncrement)
                    ? m_key.Where(x => !x.AutoIncrement)
                    : m_key;
            }

            if ((choice & ColumnChoice.NonKeys) == ColumnChoice.NonKeys)
            {
                // Keys always come before non-keys. Parameter order, select lists and ReadRow all
                // depend on this ordering.
                columns = columns != null ? columns.Concat(m_nonKey) : m_nonKey;
            }

            return columns ?? Enumerable.Empty<IMetaDataMember>();
        }

        /// <summary>
        /// Return a list of selectable columns.
        /// </summary>
        /// <param name="choice">Columns to include in SQL operation.</param>
        /// <returns>Selected column specs.</returns>
        protected IEnumerable<ISelectColumnSpec> SelectColumns(ColumnChoice choice)
        {
            ICollection<ISelectColumnSpec> specs = new List<ISelectColumnSpec>();
            if (m_idSelectColumn != null)
            {
                specs.Add(m_idSelectColumn);
            }

            foreach (var column in ChooseColumns(choice))
            {
                specs.Add(ColumnSpec.CreateSelect(column.ColumnName));
            }

            return specs.AsEnumerable();
        }

        /// <summary>
        /// Return a list of updatable columns.
        /// </summary>
        /// <param name="row">Row data to obtain column values from.</param>
        /// <param name="choice">Columns to include in SQL operation.</param>
        /// <param name="insert">True if this is an insert command.</param>
        /// <returns>Column update specs.</returns>
        protected IEnumerable<IColumnUpdateSpec> UpdateColumns(object row, ColumnChoice choice, bool insert)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            ICollection<IColumnUpdateSpec> specs = new List<IColumnUpdateSpec>();
            foreach (var column in ChooseColumns(choice))
            {
                object columnValue;
                var found = m_accessor.GetValue(column, row, out columnValue);
                // Only a pure NonKeys choice tolerates missing values. Any choice that includes
                // keys throws when a key value is absent or null.
                if (choice != ColumnChoice.NonKeys)
                {
                    if (!found || columnValue == null)
                    {
                        ThrowKeyValueNotFound(column);
                    }
                }

                // For an update, a column whose value was not found is left out of the SET list.
                // For an insert, it is still included with a null value so the column list stays
                // fixed.
                if (found || insert)
                {
                    specs.Add(ColumnSpec.Create(column, columnValue, column.Index));
                }
            }

            // An UPDATE needs at least one SET column. When none were found, a no-op increment
            // expression on the first non-key column (or the first non-auto-increment key) keeps
            // the SQL valid, so the statement still reports whether the row exists.
            if (insert == false && specs.Any() == false)
            {
                var column = m_nonKey.Any() ? m_nonKey.First() : m_key.Where(x => x.AutoIncrement == false).FirstOrDefault();
                if (column != null)
                {
                    specs.Add(ColumnSpec.Create(column.ColumnName, EColumnExpression.IncrementColumn, 0));
                }
            }

            return specs.AsEnumerable();
        }

        /// <summary>
        /// Return the where clause for this table.
        /// </summary>
        /// <param name="row">Row data to obtain key values from.</param>
        /// <returns>The where clause that identifies the row with this key.</returns>
        protected IEnumerable<IWhereElement> WhereClause(object row)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            ICollection<IWhereElement> specs = new List<IWhereElement>();
            foreach (var column in ChooseColumns(ColumnChoice.Keys))
            {
                object columnValue;
                if (!m_accessor.GetValue(column, row, out columnValue) || columnValue == null)
                {
                    ThrowKeyValueNotFound(column);
                }

                specs.Add(WhereElement.Create(EOperand.And, column, EComparisonMethod.Equals, columnValue, column.Index));
            }

            return specs.AsEnumerable();
        }

        /// <summary>
        /// Set parameter values to those contained with a row for a specified set of columns.
        /// </summary>
        /// <param name="row">Object to obtain column values for.</param>
        /// <param name="choice">Choice of columns</param>
        /// <param name="insert">True if this is in insert operation.</param>
        protected void SetParameterValues(object row, ColumnChoice choice, bool insert)
        {
            foreach (var column in ChooseColumns(choice))
            {
                object columnValue;
                var found = m_accessor.GetValue(column, row, out columnValue);
                if (choice != ColumnChoice.NonKeys)
                {
                    if (found == false || columnValue == null)
                    {
                        ThrowKeyValueNotFound(column);
                    }
                }

                if (found || insert)
                {
                    // This indexer throws KeyNotFoundException if CreateCommand never registered a
                    // parameter for this column. That requires the cached text to have been built
                    // with the same column choice.
                    m_parameters[column.Index].Value = columnValue;
                }
            }
        }

        /// <summary>
        /// DbException for key value not found.
        /// </summary>
        /// <param name="member">Metadata member for which no value could be found.</param>
        private void ThrowKeyValueNotFound(IMetaDataMember member)
        {
            throw new DbException(string.Format(Strings.KeyRequiresValueError, TableName + "." + member.ColumnName),
                null, DbExceptionType.KeyValueNotFound);
        }

        protected ParameterUsage SetCommandParameters(ColumnChoice choice)
        {
            var usage = ParameterUsage.None;
            ICollection<DbParameter> parameters = new List<DbParameter>();
            bool create = false;
            foreach (var column in ChooseColumns(choice))
            {
                DbParameter parameter;
                if (m_parameters.TryGetValue(column.Index, out parameter))
                {
                    parameters.Add(parameter);
                    // The command's parameter collection is replaced only when a parameter is
                    // missing from it. When another handler has swapped the parameters on the
                    // shared command, this restores them.
                    if (!create)
                    {
                        create = !Command.Parameters.Contains(parameter);
                    }
                }
                else
                {
                    create = true;
                    // Create tells the builder that at least one column has no parameter yet. The
                    // collection is still cleared and refilled with the known ones, and the
                    // builder adds the new parameters.
                    usage = ParameterUsage.Create;
                }
            }

            if (create)
            {
                Command.Parameters.Clear();
                foreach (var parameter in parameters)
                {
                    Command.Parameters.Add(parameter);
                }
            }

            return usage;
        }
        #endregion Private Methods

        #region Private Static Methods

        /// <summary>
        /// Return a key that identifies this row.
        /// </summary>
        /// <param name="table">Meta-data table.</param>    
        /// <param name="key">Key to use, if specified.</param>
        /// <param name="autoIncrement">Auto-increment column, or null if none.</param>    
        /// <returns>Key to use.</returns>
        private static IEnumerable<IMetaDataMember> GetKey(IMetaTable table, IEnumerable<IMetaDataMember> key,
            IMetaDataMember autoIncrement)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            if (key != null)
            {
                // A key made only of nulls, or an empty key, falls back to the default key. An
                // explicit key must consist only of the table's own members, and duplicates are
                // removed.
                if (key.Any(x => x != null))
                {
                    if (key.Any(x => x != null && table.DataMembers.Contains(x) == false))
                    {
                        throw new ArgumentOutOfRangeException("key");
                    }

                    return key.Where(x => x != null).Distinct().ToArray();
                }
            }

            // When the table has an auto-increment column, its first unique index is preferred as
            // the key, so rows can be matched by natural values before their identity is known.
            // Without such an index, the primary key is used.
            if (autoIncrement != null)
            {
                var index = table.FirstUniqueIndex();
                if (index != null)
                {
                    return index.Columns;
                }
            }

            return table.PrimaryKey.ToArray();
        }
        #endregion Private Static Methods

        #region Member Variables

        private IAccessValue m_accessor;
        private IEnumerable<IMetaDataMember> m_key;
        private IEnumerable<IMetaDataMember> m_nonKey;
        private IMetaDataMember m_autoIncrement;
        private ISelectColumnSpec m_idSelectColumn;
        private IDictionary<int, DbParameter> m_parameters;
        private string m_insertCommand;
        private string m_updateCommand;
        private string m_deleteCommand;
        private string m_scopeIdCommand;
        private string m_selectIdCommand;
        private string m_selectCommand;
        private string m_existsCommand;
        private string m_upsertCommand;

        #endregion Member Variables
    }
}
