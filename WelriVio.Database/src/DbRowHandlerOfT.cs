using System;
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.Database
{
    /// <summary>
    /// Provides generic methods for SQL operations on a single row to and from the underlying data source.
    /// </summary>
    public class DbRowHandler<T> : DbRowHandler, IDbRowHandler<T>
    {
        #region Construction

        /// <summary>
        /// Create an instance that supports operations on a specific type.
        /// </summary>
        /// <param name="command">Command supporting sql operations for this row.</param>
        /// <param name="model">Data base meta-data.</param>    
        /// <param name="builder">SQL builder.</param>
        /// <returns>Generic row handler instance.</returns>
        public static IDbRowHandler<T> Create(DbCommand command, IMetaModel model, SqlBuilder builder)
        {
            return Create(command, model != null ? model.GetTable(typeof (T)) : null, builder, null);
        }

        /// <summary>
        /// Create an instance that supports operations on a specific type.
        /// </summary>
        /// <param name="command">Command supporting sql operations for this row.</param>
        /// <param name="table">Row meta-data for source or destination object.</param>
        /// <param name="builder">SQL builder.</param>
        /// <param name="accessor">Get or set column values.</param>
        /// <returns>Generic row handler instance.</returns>
        public static IDbRowHandler<T> Create(DbCommand command, IMetaTable table, SqlBuilder builder,
            IAccessValue accessor)
        {
            return new DbRowHandler<T>(command, table, builder, accessor);
        }

        #endregion Construction

        #region Public Methods

        /// <summary>
        /// Update an existing row in this row's table.
        /// </summary>
        /// <param name="row">Object containing new row data.</param>
        /// <returns>True if the row exists and was updated.</returns>
        public bool UpdateRow(T row)
        {
            return Update(row);
        }

        /// <summary>
        /// Insert a new row into this row's table.
        /// </summary>
        /// <param name="row">Object containing new row data.</param>
        public void InsertRow(T row)
        {
            Insert(row);
        }
        
        /// <summary>
        /// Update or Insert a row in this row's table, based upon its key.
        /// </summary>
        /// <param name="row">Object containing new row data.</param>
        public void UpsertRow(T row)
        {
            Upsert(row);
        }

        /// <summary>
        /// Delete a row in this row's table, based upon its key.
        /// </summary>
        /// <param name="row">Object containing new row data.</param>
        /// <returns>True if the row existed and was deleted.</returns>
        public bool DeleteRow(T row)
        {
            return Delete(row);
        }

        /// <summary>
        /// Select an existing row in this row's table, based upon its key, and update this row's columns with the new values.
        /// </summary>
        /// <param name="row">Object containing new row data.</param>
        /// <returns>True if the row exists and has been selected.</returns>
        public bool SelectRow(T row)
        {
            return Select(row);
        }

        /// <summary>
        /// Test if a row exists, based upon its key.
        /// </summary>
        /// <param name="row">Object containing new row data.</param>
        /// <returns>True if the row exists.</returns>
        public bool Exists(T row)
        {
            return base.Exists(row);
        }

        /// <summary>
        /// Select all rows from this handler's table, based upon an optional where clause.
        /// </summary>
        /// <param name="where">Where clause.</param>
        /// <param name="action">Delegate called for each row.</param>
        /// <returns>List of selected rows.</returns>
        public IEnumerable<T> SelectAll(IEnumerable<IWhereElement> where, Action<T> action)
        {
            ICollection<T> rows = new List<T>();
            // The select list is rebuilt on every call because the where clause varies.
            // ColumnChoice.None passes no row-column parameters, and the where elements bring
            // their own.
            var spec = SqlSpec.CreateSelect(SelectColumns(ColumnChoice.All), TableSpec.Create(TableName), null, where,
                null, null, false);
            CreateCommand(ColumnChoice.None, spec);
            using (var reader = Command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Activator.CreateInstance<T> requires T to have a public parameterless
                    // constructor; otherwise this throws at run time.
                    var row = Activator.CreateInstance<T>();
                    ReadRow(row, reader, ColumnChoice.All);
                    if (action != null)
                    {
                        action(row);
                    }

                    rows.Add(row);
                }
            }
            return rows.AsEnumerable();
        }
        
        /// <summary>
        /// Select all rows from a table, using a where clause.
        /// </summary>
        /// <param name="spec">Select spec - columns must map to a meta-data member.</param>
        /// <param name="action">Delegate called for each row.</param>
        /// <returns>List of selected rows.</returns>
        public IEnumerable<T> SelectAllUsingSpec(ISelectSpec spec, Action<T> action)
        {
            ICollection<T> rows = new List<T>();
            CreateCommand(ColumnChoice.All, spec);
            // Each column is mapped through its alias when it has one. A name with no matching
            // member would give a null entry, which ReadRow then passes to the accessor.
            var columns = spec.Columns.Select(x => Table.FindMemberByColumnName(x.ColumnAlias ?? x.ColumnName)).ToArray();
            using (var reader = Command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Rows come from the table's own factory rather than Activator, so the
                    // spec-based path works for types that lack a parameterless constructor.
                    var row = (T)Table.CreateRow();
                    ReadRow(row, reader, columns);
                    if (action != null)
                    {
                        action(row);
                    }

                    rows.Add(row);
                }
            }
            return rows.AsEnumerable();
        }

        /// <summary>
        /// Select all rows from this handler's table actions taken on each row's column values, based upon an optional where clause.
        /// </summary>
        /// <param name="where">Where clause.</param>
        /// <returns>Deferred list of selected rows.</returns>
        public IEnumerable<T> SelectAllDeferred(IEnumerable<IWhereElement> where)
        {
            // This is an iterator, so none of this runs until enumeration begins. The reader stays
            // open, and the shared command stays busy, until enumeration ends or is disposed.
            var spec = SqlSpec.CreateSelect(SelectColumns(ColumnChoice.All), TableSpec.Create(TableName), null, where,
                null, null, false);
            CreateCommand(ColumnChoice.None, spec);
            using (var reader = Command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = Activator.CreateInstance<T>();
                    ReadRow(row, reader, ColumnChoice.All);
                    yield return row;
                }
            }
        }

        /// <summary>
        /// Insert all rows in a list of rows.
        /// </summary>
        /// <param name="rows">Collection of rows to insert.</param>
        /// <param name="throwOnError">True if exceptions should be thrown on error.</param>
        /// <returns>Success result of operation.</returns>
        public MultipleResult InsertAll(IEnumerable<T> rows, bool throwOnError)
        {
            var success = false;
            var failure = false;

            if (rows != null)
            {
                // Null rows are skipped and counted neither as successes nor as failures. An empty
                // or null input therefore returns Success.
                foreach (var row in rows.Where(x => x != null))
                {
                    try
                    {
                        Insert(row);
                        success = true;
                    }
                    catch
                    {
                        if (throwOnError)
                        {
                            throw;
                        }

                        failure = true;
                    }
                }
            }

            // Success means no row failed; Failure means rows failed and none succeeded;
            // PartialFailure means both happened. For example, two inserts followed by one
            // exception give PartialFailure.
            if (!failure)
            {
                return MultipleResult.Success;
            }

            if (!success)
            {
                return MultipleResult.Failure;
            }

            return MultipleResult.PartialFailure;
        }

        /// <summary>
        /// Update all rows from a list of rows.
        /// </summary>
        /// <param name="rows">Collection of rows to update.</param>
        /// <param name="throwOnError">True if exceptions should be thrown on error.</param>
        /// <returns>Success result of operation.</returns>
        public MultipleResult UpdateAll(IEnumerable<T> rows, bool throwOnError)
        {
            var success = false;
            var failure = false;

            if (rows != null)
            {
                foreach (var row in rows.Where(x => x != null))
                {
                    try
                    {
                        // An update that matches no row counts as a failure even though nothing
                        // was thrown, unlike DeleteAll, which counts any delete that does not
                        // throw as a success.
                        if (Update(row))
                        {
                            success = true;
                        }
                        else
                        {
                            failure = true;
                        }
                    }
                    catch
                    {
                        if (throwOnError)
                        {
                            throw;
                        }

                        failure = true;
                    }
                }
            }

            if (!failure)
            {
                return MultipleResult.Success;
            }

            if (!success)
            {
                return MultipleResult.Failure;
            }

            return MultipleResult.PartialFailure;
        }

        /// <summary>
        /// Insert or update row in this row's table, based upon its key.
        /// </summary>
        /// <param name="rows">Collection of rows to update.</param>
        /// <param name="throwOnError">True if exceptions should be thrown on error.</param>
        /// <returns>Success result of operation.</returns>
        public MultipleResult UpsertAll(IEnumerable<T> rows, bool throwOnError)
        {
            var success = false;
            var failure = false;

            if (rows != null)
            {
                foreach (var row in rows.Where(x => x != null))
                {
                    try
                    {
                        Upsert(row);
                        success = true;
                    }
                    catch
                    {
                        if (throwOnError)
                        {
                            throw;
                        }

                        failure = true;
                    }
                }
            }

            if (!failure)
            {
                return MultipleResult.Success;
            }

            if (!success)
            {
                return MultipleResult.Failure;
            }

            return MultipleResult.PartialFailure;
        }

        /// <summary>
        /// Delete all rows from a list of rows.
        /// </summary>
        /// <param name="rows">Collection of rows to delete.</param>
        /// <param name="throwOnError">True if exceptions should be thrown on error.</param>
        /// <returns>Success result of operation.</returns>
        public MultipleResult DeleteAll(IEnumerable<T> rows, bool throwOnError)
        {
            var success = false;
            var failure = false;

            if (rows != null)
            {
                foreach (var row in rows.Where(x => x != null))
                {
                    try
                    {
                        // The result of Delete is ignored, so a row that did not exist still
                        // counts as a success.
                        Delete(row);
                        success = true;
                    }
                    catch
                    {
                        if (throwOnError)
                        {
                            throw;
                        }

                        failure = true;
                    }
                }
            }

            if (!failure)
            {
                return MultipleResult.Success;
            }

            if (!success)
            {
                return MultipleResult.Failure;
            }

            return MultipleResult.PartialFailure;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Construct an instance of DbRowHandler.
        /// </summary>
        /// <param name="command">Command supporting sql operations for this row.</param>
        /// <param name="table">Row meta-data for source or destination object.</param>
        /// <param name="builder">SQL builder.</param>
        /// <param name="accessor">Get or set column values.</param>
        protected DbRowHandler(DbCommand command, IMetaTable table, SqlBuilder builder, IAccessValue accessor)
            : base(command, table, builder, accessor)
        {
        }

        #endregion Private Methods
    }
}
