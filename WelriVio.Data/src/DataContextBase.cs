/*
 * Acts as the unit of work over a database. It builds the mapping model and query provider from
 * the DbInternal it is given, hands out one Table per mapped entity, looks rows up by key, runs
 * DDL and transactional actions, and holds pending changes until they are submitted. Tracked rows
 * reserve numbered slots through NextTrackId, and AddTrackedRow and NullTrackedRow fill or empty
 * those slots; PerformOnSubmit queues deferred calls. SubmitChanges applies each tracked row
 * through a row handler inside one provider transaction and passes non-system rows and queued
 * calls to InsertTransitions. It then clears the pending state, or on failure resets
 * auto-increment counters and rethrows.
 */
namespace WelriVio.Data
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using WelriVio.Database;
    using WelriVio.Utility;

    public class DataContextBase : IMapEnumeration
    {
        /// <summary>
        /// Created once in the constructor and passed to every Table built by CreateTable, so all
        /// tables share this provider.
        /// </summary>
        readonly DbEntityProvider _provider;
        /// <summary>
        /// Holds one Table per meta table and is filled lazily by GetTableImpl.
        /// </summary>
        readonly LockedDictionary<IMetaTable, Table> _tables;
        readonly IMetaModel _model;

        /// <summary>
        /// Set by the first NextTrackId or PerformOnSubmit call of a batch and reset to null only
        /// after a successful submit; SubmitChanges hands it to InsertTransitions as the batch
        /// start.
        /// </summary>
        DateTime? _transitionStart;
        ICollection<Performance> _transitionPerformances;
        /// <summary>
        /// The row with sequence i sits at index i-1. Null entries are reserved or withdrawn slots,
        /// kept so that later sequence numbers still map to the right index. Every access locks on
        /// this list.
        /// </summary>
        readonly IList<TrackedRow> _transitionRows;

        public DataContextBase(DbInternal db)
        {
            if (db == null)
            {
                throw new ArgumentNullException("db");
            }
            if (db.MappingSource == null)
            {
                throw new ArgumentOutOfRangeException("db");
            }

            this.Db = db;

            // The model is looked up by the runtime type, so a derived context gets the model for
            // its own type.
            _model = db.MappingSource.GetModel(this.GetType());

            // Builder reads Db.Factory, so Db must be assigned before this line.
            var language = new IQToolkit.Data.Common.Language.SqlBuilderLanguage(this.Builder);
            _provider = new DbEntityProvider(this.Db, this._model, language);

            _tables = new LockedDictionary<IMetaTable, Table>();

            _transitionPerformances = new SynchronisedCollection<Performance>();
            _transitionRows = new List<TrackedRow>();
        }

        public IMetaEnumeration GetEnumeration(Type enumType)
        {
            return this.Db.MappingSource.GetEnumeration(enumType);
        }

        public IMetaModel Model
        {
            get { return _model; }
        }

        public void CreateDatabase()
        {
            this.Db.CreateDatabase(_model);
        }

        public void DeleteDatabase()
        {
            this.Db.DropDatabase();
        }

        public void SubmitChanges(bool withTransition)
        {
            try
            {
                // The whole batch runs in one provider transaction. ClearTransition is inside the
                // try, so a failure there also leads to RollBackTransition before the exception is
                // rethrown.
                this.Provider.TransactionA(cmd => SubmitChanges(cmd, withTransition));
                ClearTransition();
            }
            catch
            {
                // Tracked rows and queued performances are kept after a failure; only
                // auto-increment counters are reset.
                RollBackTransition();
                throw;
            }
        }

        public void PerformOnSubmit(string projectionName, string method, IReadOnlyDictionary<string, object> args, string entitySetName = "", string arraySourceName = "", string primaryKeyString = "", string sessionId = "")
        {
            // Passes null for the parameter data types and for the transaction group.
            PerformOnSubmit(projectionName, method, args, null, null, entitySetName, arraySourceName, primaryKeyString, sessionId);
        }

        public void PerformOnSubmit(string projectionName, string method, IReadOnlyDictionary<string, object> args, IReadOnlyDictionary<string, object> paramDataTypes, string transactionGroup, string entitySetName = "", string arraySourceName = "", string primaryKeyString = "", string sessionId = "")
        {
            // An empty method name is rejected just as null is, and both raise
            // ArgumentNullException.
            if (string.IsNullOrEmpty(method))
            {
                throw new ArgumentNullException("method");
            }

            // Only the first tracked change of a batch fixes the start time; later calls keep it.
            if (!_transitionStart.HasValue)
            {
                _transitionStart = DateTime.Now;
            }
            _transitionPerformances.Add(new Performance(projectionName, method, args, paramDataTypes, transactionGroup, entitySetName, arraySourceName, primaryKeyString, sessionId));
        }

        public IChangeSet GetChangeSet()
        {
            var changeSet = new ChangeSet();
            // Reads the row list under the same lock that NextTrackId, AddTrackedRow and
            // SubmitChanges use.
            lock (_transitionRows)
            {
                foreach (var row in _transitionRows)
                {
                    changeSet.AddChange(row);
                }
            }
            return changeSet;
        }

        public Table<T> GetTable<T>()
        {
            return (Table<T>)this.GetTable(typeof(T));
        }

        public ITable GetTable(Type type)
        {
            return this.GetTableImpl(this._model.GetEntity(type));
        }

        public ITable GetTable(IMetaTable metaTable)
        {
            if (metaTable == null)
            {
                throw new ArgumentNullException("metaTable");
            }
            if (metaTable.Model != _model)
            {
                throw new ArgumentException("The metaTable's model must be the same as the DataContext's model");
            }

            return this.GetTableImpl(metaTable);
        }

        public IReadOnlyDictionary<ObjPrimaryKey, object> FindAll(IEnumerable<ObjPrimaryKey> keys)
        {
            if (keys == null)
            {
                throw new ArgumentNullException("keys");
            }

            return this.Provider.CommandF(cmd =>
            {
                Dictionary<ObjPrimaryKey, object> rowDict = new Dictionary<ObjPrimaryKey, object>();
                RowValueAccessor rowAccessor = new RowValueAccessor();
                // A single handler cache, keyed on data members, is built for the whole call, and
                // each key fetches the handler for its own table from it.
                DbRowHandlerCache handlerCache = new DbRowHandlerCache(cmd, this.Model, this.Builder, rowAccessor, KeyChoice.DataMembers);
                // Null keys are skipped. Keys whose row is not found are left out of the result,
                // and a repeated key keeps the row from its last lookup.
                foreach (var key in keys)
                {
                    if (key == null)
                        continue;
                    DbRowHandler rowhandler = handlerCache.GetHandler(key.Table);
                    // A blank row receives the key values. Select is given that row and returns
                    // whether a match was found, and this same row object goes into the result.
                    object row = key.Table.CreateRow();
                    foreach (var kv in key.Values)
                    {
                        kv.Item1.SetValue(row, kv.Item2);
                    }
                    bool found = rowhandler.Select(row);
                    if (found)
                    {
                        rowDict[key] = row;
                    }
                }
                return rowDict;
            }
            );
        }

        public IReadOnlyDictionary<ObjKey, object> FindAll(IEnumerable<ObjKey> keys)
        {
            if (keys == null)
            {
                throw new ArgumentNullException("keys");
            }

            return this.Provider.CommandF(cmd =>
            {
                var rowDict = new Dictionary<ObjKey, object>();
                var rowAccessor = new RowValueAccessor();
                DbRowHandler rowhandler = null;
                foreach (var key in keys)
                {
                    if (key == null)
                        continue;
                    // Keys with any null value are skipped outright and so never appear in the
                    // result.
                    if (key.Values.Any(x => x.Item2 == null))
                        continue;
                    // The handler is rebuilt only when the key's member sequence differs from the
                    // current handler's Key. For example, keys on [Name], [Name], [Id] build two
                    // handlers, and a following [Name] key builds a third.
                    if (rowhandler == null || !rowhandler.Key.SequenceEqual(key.Values.Select(x => x.Item1)))
                    {
                        // cache row handler unless it is different
                        rowhandler = new DbRowHandler(cmd, key.Table, this.Builder, rowAccessor, key.Values.Select(x => x.Item1).ToArray());
                    }
                    object row = key.Table.CreateRow();
                    foreach (var kv in key.Values)
                    {
                        kv.Item1.SetValue(row, kv.Item2);
                    }
                    bool found = rowhandler.Select(row);
                    if (found)
                    {
                        rowDict[key] = row;
                    }
                }
                return rowDict;
            }
            );
        }

        public object Find(ObjPrimaryKey key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            return this.Provider.CommandF(cmd =>
            {
                RowValueAccessor rowAccessor = new RowValueAccessor();
                // Null is passed where FindAll passes explicit key members.
                DbRowHandler rowhandler = new DbRowHandler(cmd, key.Table, this.Builder, rowAccessor, null);
                object row = key.Table.CreateRow();
                foreach (var kv in key.Values)
                {
                    kv.Item1.SetValue(row, kv.Item2);
                }
                bool found = rowhandler.Select(row);
                // A miss yields null rather than an exception.
                if (!found)
                {
                    return null;
                }
                return row;
            }
            );
        }

        internal Table GetTableImpl(IMetaTable entity)
        {
            // Each meta table gets its Table from CreateTable the first time it is requested;
            // later calls return the cached instance.
            return _tables.GetOrAdd(entity, CreateTable);
        }

        protected virtual Table CreateTable(IMetaTable metaTable)
        {
            if (metaTable == null)
            {
                throw new ArgumentNullException("metaTable");
            }
            // Constructs Table<RowType> by reflection with this context, the shared provider and
            // the meta table; GetTable<T> casts this result to Table<T>.
            return (Table)Activator.CreateInstance(typeof(Table<>).MakeGenericType(metaTable.RowType), this, _provider, metaTable);
        }

        protected SqlBuilder Builder
        {
            get { return this.Db.Factory.Builder; }
        }

        protected IDbEntityProvider Provider
        {
            get { return _provider; }
        }

        protected void ClearTable<T>(DbCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // Runs on the caller's command with no condition passed, so the delete joins whatever
            // transaction that command belongs to.
            var spec = SqlSpec.CreateDelete(this.Model.GetTable(typeof(T)).TableName, null);
            this.Builder.BuildSql(command, spec);
            command.ExecuteNonQuery();
        }

        public void DropAppsTables()
        {
            Provider.TransactionA(DropAppsTables);
        }

        protected void DropAppsTables(DbCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // Only tables classified as Application are dropped.
            var commands = this.Builder.BuildDdl(Model, DdlChoice.DropTables, MetaTableClass.Application);
            DdlStatement.Execute(command, commands);
        }

        public void RecreateAppsTables()
        {
            Provider.TransactionA(RecreateAppsTables);
        }

        protected void RecreateAppsTables(DbCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // Combines the drop with creating sequences, tables, indexes and constraints for
            // Application tables, all executed on the one command of the public overload's
            // transaction.
            var commands = this.Builder.BuildDdl(Model, DdlChoice.DropTables | DdlChoice.CreateSequences | DdlChoice.CreateTables | DdlChoice.CreateIndexes | DdlChoice.CreateConstraints, MetaTableClass.Application);
            DdlStatement.Execute(command, commands);
        }

        /// <summary>
        /// Does nothing here. SubmitChanges calls it only when withTransition is true and there is
        /// at least one non-system row or queued performance.
        /// </summary>
        internal virtual void InsertTransitions(DbCommand command, DateTime transitionStart, IEnumerable<TrackedRow> transitionData)
        {
        }

        public void ExecuteInTransaction(Action action)
        {
            // The provider's command is discarded, so the action runs inside the transaction
            // without access to it.
            Provider.TransactionA(cmd => action());
        }

        public void ExecuteInTransaction(Action<DbCommand> action)
        {
            Provider.TransactionA(action);
        }

        public IDbRowHandler<T> CreateDbRowHandler<T>(DbCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            return DbRowHandler<T>.Create(command, Model, this.Builder);
        }

        public DbRowHandlerCache CreateDbRowHandlerCache(DbCommand command, IAccessValue accessor, KeyChoice key)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            return new DbRowHandlerCache(command, Model, this.Builder, accessor, key);
        }

        internal IEnumerable<Performance> Performances
        {
            get { return _transitionPerformances; }
        }

        protected DbInternal Db { get; private set; }

        /// <summary>
        /// The database the context reads; its stored procedures run through ExecuteProcedure.
        /// </summary>
        public DbInternal Database => Db;

        internal int NextTrackId()
        {
            // Tracking any row starts the batch clock if a performance has not already done so.
            if (!_transitionStart.HasValue)
            {
                _transitionStart = DateTime.Now;
            }
            lock (_transitionRows)
            {
                // Reserves a slot and returns its 1-based sequence. On an empty list the null goes
                // to index 0 and 1 is returned; the next call returns 2.
                _transitionRows.Add(null);
                return _transitionRows.Count;
            }
        }

        internal void AddTrackedRow(TrackedRow row)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }
            // Sequence is 1-based, so sequence 1 fills index 0. Sequences outside the list, such
            // as ones issued before a successful submit cleared it, are ignored.
            int index = row.Sequence - 1;
            lock (_transitionRows)
            {
                if (index >= 0 && index < _transitionRows.Count)
                {
                    _transitionRows[index] = row;
                }
            }
        }

        internal void NullTrackedRow(int sequence)
        {
            int index = sequence - 1;
            lock (_transitionRows)
            {
                if (index >= 0 && index < _transitionRows.Count)
                {
                    // The slot is emptied rather than removed so the indices of later sequences do
                    // not shift.
                    _transitionRows[index] = null;
                }
            }
        }

        void SubmitChanges(DbCommand command, bool withTransition)
        {
            // Falls back to now when nothing set a start time, for example a submit with no
            // tracked rows or performances.
            var transitionStart = _transitionStart.HasValue ? _transitionStart.Value : DateTime.Now;
            ICollection<TrackedRow> transitionRows = new List<TrackedRow>();

            var rowAccessor = new RowValueAccessor();
            var rowhandler = new DbRowHandlerCache(command, this.Model, this.Builder, rowAccessor, KeyChoice.DataMembers);
            // The lock is held while every row is written, so NextTrackId and AddTrackedRow wait
            // until the whole list has gone through its handlers.
            lock (_transitionRows)
            {
                foreach (var row in _transitionRows)
                {
                    if (row == null)
                    {
                        continue;
                    }
                    var handler = rowhandler.GetHandler(row.Table);
                    // Rows are applied in sequence order, and empty slots are skipped above.
                    row.ModifyRow(handler, rowAccessor);
                    // Every non-null row is written, but only rows of tables that are not system
                    // tables are passed on for sync.
                    if ((row.Table.Classification & MetaTableClass.System) == 0)
                    {
                        transitionRows.Add(row);
                    }
                }
            }

            // Nothing is recorded when the batch holds only system rows and no performances.
            if (transitionRows.Any() || this.Performances.Any())
            {
                if (withTransition)
                {
                    InsertTransitions(command, transitionStart, transitionRows);
                }
            }
        }

        void ClearTransition()
        {
            // Collects the distinct tables and empties the row list under one lock, then clears
            // each table's own changes.
            var tables = GetTransitionEntities(true);

            foreach (var table in tables)
            {
                GetTableImpl(table).ClearChanges();
            }

            _transitionPerformances.Clear();
            _transitionStart = null;
        }

        IEnumerable<IMetaTable> GetTransitionEntities(bool clearChanges)
        {
            // The HashSet keeps each table once, however many of its rows are tracked.
            var tables = new HashSet<IMetaTable>();

            lock (_transitionRows)
            {
                foreach (var item in _transitionRows)
                {
                    if (item != null)
                    {
                        tables.Add(item.Table);
                    }
                }

                if (clearChanges)
                {
                    _transitionRows.Clear();
                }
            }

            return tables;
        }

        void RollBackTransition()
        {
            // Passing false keeps the row list, so only auto-increment state is reset.
            var tables = GetTransitionEntities(false);

            foreach (var table in tables)
            {
                // Tables without an auto-increment member are left untouched.
                var autoIncrementMember = table.AutoIncrement();
                if (autoIncrementMember != null)
                {
                    this.GetTableImpl(table).ResetAutoIncrement(autoIncrementMember);
                }
            }
        }

        /// <summary>
        /// Holds one call queued by PerformOnSubmit. Its properties are set only by the
        /// constructor.
        /// </summary>
        internal class Performance
        {
            internal Performance(string projectionName, string method, IReadOnlyDictionary<string, object> arguments, IReadOnlyDictionary<string, object> paramDataTypes, string transactionGroup, string entitySetName = "", string arraySourceName = "", string primaryKeyString = "", string sessionId = "")
            {
                this.ProjectionName = projectionName;
                this.Method = method;
                this.Arguments = arguments;
                this.TransactionGroup = transactionGroup;
                this.ParamDataTypes = paramDataTypes;
                this.EntitySetName = entitySetName;
                this.ArraySourceName = arraySourceName;
                this.PrimaryKeyString = primaryKeyString;
                this.SessionId = sessionId;
            }

            public string ProjectionName { get; private set; }
            public string Method { get; private set; }
            public string TransactionGroup { get; private set; }
            public string EntitySetName { get; private set; }
            public string ArraySourceName { get; private set; }
            public string PrimaryKeyString { get; private set; }
            public IReadOnlyDictionary<string, object> ParamDataTypes { get; private set; }
            public IReadOnlyDictionary<string, object> Arguments { get; private set; }
            public string SessionId { get; private set; }
        }
    }
}
