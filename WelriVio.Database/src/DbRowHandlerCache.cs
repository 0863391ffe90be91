using System;
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.Database
{
    /// <summary>
    /// Caches row handlers for the tables of a meta-data model.
    /// </summary>
    public class DbRowHandlerCache
    {
        #region Construction

        /// <summary>
        /// Construct an instance of DbRowHandlerCache.
        /// </summary>
        /// <param name="command">Command supporting sql operations for this row.</param>
        /// <param name="model">Data base meta-data.</param>
        /// <param name="builder">SQL builder.</param>
        /// <param name="accessor">Get or set column values.</param>
        /// <param name="key">Key choice in row handlers.</param>
        public DbRowHandlerCache(DbCommand command, IMetaModel model, SqlBuilder builder, IAccessValue accessor,
            KeyChoice key)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            if (builder == null)
            {
                throw new ArgumentNullException("builder");
            }

            Command = command;
            Model = model;
            m_builder = builder;
            m_accessor = accessor;
            m_key = key;
            // Handlers are cached per meta-table object and all share this one command, so their
            // cached SQL and parameters take turns on it.
            m_cache = new Dictionary<IMetaTable, DbRowHandler>();
        }

        /// <summary>
        /// Return a row handler for a specific meta-table.
        /// </summary>
        /// <param name="table">Meta-table.</param>
        /// <returns>The row handler.</returns>
        public DbRowHandler GetHandler(IMetaTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            DbRowHandler handler;
            if (m_cache.TryGetValue(table, out handler) == false)
            {
                // A null key from GetKey lets each handler fall back to its table's default key.
                handler = new DbRowHandler(Command, table, m_builder, m_accessor, GetKey(table));
                m_cache[table] = handler;
            }

            return handler;
        }

        #endregion Construction

        #region Public Properties

        /// <summary>
        /// Command for performing operations on our row handler tables.
        /// </summary>
        public DbCommand Command { get; private set; }

        /// <summary>
        /// Database meta-data.
        /// </summary>
        public IMetaModel Model { get; private set; }

        /// <summary>
        /// True if the row accessor is read-only.
        /// </summary>
        public bool ReadOnlyRow
        {
            get
            {
                return m_accessor != null && m_accessor.ReadOnly;
            }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Get a key for a specific meta-data object, with respect to the chosen key in this database, or
        /// null in order to use the default for the table.
        /// </summary>
        /// <param name="table">Required meta-data table.</param>
        /// <returns>Key to use or null.</returns>
        private IEnumerable<IMetaDataMember> GetKey(IMetaTable table)
        {
            switch (m_key)
            {
                case KeyChoice.AutoIncrementKey:
                    // A table with no auto-increment column yields an array holding only null,
                    // which DbRowHandler treats as no key and replaces with the default key.
                    return new IMetaDataMember[] {table.AutoIncrement()};

                case KeyChoice.ObjKey:
                    // First throws InvalidOperationException when the table has no member whose
                    // property is named ObjKey.
                    return new IMetaDataMember[] {table.DataMembers.First(x => x.PropertyName == "ObjKey")};
            }

            return null;
        }

        #endregion Private Methods

        #region Member Variables

        private SqlBuilder m_builder;
        private IAccessValue m_accessor;
        private IDictionary<IMetaTable, DbRowHandler> m_cache;
        private KeyChoice m_key;

        #endregion Member Variables
    }
}
