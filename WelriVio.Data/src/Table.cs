using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using WelriVio.Database;
using WelriVio.Utility;

namespace WelriVio.Data
{
    /// <summary>
    /// A model table.
    /// </summary>
    public abstract class Table : ITable
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="Table"/> class.
        /// </summary>
        /// <param name="context">
        /// The context of the table.
        /// </param>
        protected Table(DataContextBase context)
        {
            // A table cannot exist without a context, so ContextBase is never null.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            ContextBase = context;
        }

        #region ITable Members

        /// <summary>
        /// Gets an enumerator that allows the contents of the table to be iterated.
        /// </summary>
        /// <returns>
        /// An enumerator. Cannot be null.
        /// </returns>
        public IEnumerator GetEnumerator()
        {
            return GetEnumeratorInner();
        }

        #endregion

        /// <summary>
        /// Clears all changes, e.g. after a failed submit operation.
        /// </summary>
        internal abstract void ClearChanges();

        /// <summary>
        /// Resets the value of the auto-increment column, if any.
        /// </summary>
        /// <param name="autoIncrement">
        /// The auto-increment member to reset.
        /// </param>
        internal abstract void ResetAutoIncrement(IMetaDataMember autoIncrement);

        /// <summary>
        /// Gets the underlying database table.
        /// </summary>
        public abstract IMetaTable Entity { get; }

        /// <summary>
        /// Attaches a row to the context so it can be updated without performing any queries.
        /// </summary>
        /// <param name="row">
        /// The row to update, cannot be null.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="row"/> is null.
        /// </exception>
        public abstract void Attach(object row);

        /// <summary>
        /// Attaches a row to the context so it can be updated without performing any queries.
        /// </summary>
        /// <param name="projectionName">
        /// The name of the projection i.e. the projection definition the attachment is under, or null if there is no
        /// projection.
        /// </param>
        /// <param name="row">
        /// The row to update, cannot be null.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="row"/> is null.
        /// </exception>
        public abstract void Attach(string projectionName, object row);

        /// <summary>
        /// Detaches a row from the context so it no longer gets updated.
        /// </summary>
        /// <param name="row">
        /// The row to stop updating if already updating, otherwise does nothing. Cannot be null.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="row"/> is null.
        /// </exception>
        public abstract void Detach(object row);

        /// <summary>
        /// Removes row from its underlying datastore table.
        /// </summary>
        /// <param name="row">The row to delete, cannot be null.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="row"/> is null.
        /// </exception>
        public abstract void DeleteOnSubmit(object row);

        /// <summary>
        /// Removes row from its underlying datastore table.
        /// </summary>
        /// <param name="projectionName">
        /// The name of the projection i.e. the projection definition the deletion is under, or null if there is no
        /// projection.
        /// </param>
        /// <param name="row">
        /// The row to delete, cannot be null.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="row"/> is null.
        /// </exception>
        public abstract void DeleteOnSubmit(string projectionName, object row);

        /// <summary>
        /// Adds a row to be inserted into its underlying datastore table on submit.
        /// </summary>
        /// <param name="row">The row to insert, cannot be null.</param>
        public abstract void InsertOnSubmit(object row);

        /// <summary>
        /// Adds a row to be inserted into its underlying datastore table on submit.
        /// </summary>
        /// <param name="projectionName">
        /// The name of the projection i.e. the projection definition the insertion is under, or null if there is no
        /// projection.
        /// </param>
        /// <param name="row">The row to insert, cannot be null.</param>
        public abstract void InsertOnSubmit(string projectionName, object row);

        /// <summary>
        /// Attempts to retrieve the original snapshot of a tracked version of the specified row, if it is currently
        /// being tracked (i.e. it has been found, inserted, deleted or updated). Returns the same value if the row
        /// is not being tracked, or null if the specified row is null.
        /// </summary>
        /// <param name="row">
        /// The row to try to find in the tracked rows, or null.
        /// </param>
        /// <returns>
        /// The first version of the row from the database, or still values from a newly-inserted row, or the same value
        /// as <paramref name="row"/> if there is no equivalent tracked row, or null if <paramref name="row"/> is null.
        /// </returns>
        public abstract object GetOriginalRow(object row);

        /// <summary>
        /// Gets the changes to a specified row, based on its tracked snapshot.
        /// </summary>
        /// <param name="row">The row to lookup.</param>
        /// <returns>Zero or more database modifications, or null if the row is not tracked.</returns>
        public abstract IEnumerable<ModifiedMemberInfo> GetRowModifications(object row);

        /// <summary>
        /// Gets the type of the element(s) that are returned when the expression tree associated with this instance of
        /// <see cref="IQueryable"/> is executed.
        /// </summary>
        /// <returns>
        /// A <see cref="Type"/> that represents the type of the element(s) that are returned when the expression tree
        /// associated with this object is executed.
        /// </returns>
        public abstract Type ElementType { get; }

        /// <summary>
        /// Gets the expression tree that is associated with the instance of <see cref="IQueryable"/>.
        /// </summary>
        /// <returns>
        /// The <see cref="System.Linq.Expressions.Expression"/> that is associated with this instance of
        /// <see cref="IQueryable"/>.
        /// </returns>
        public abstract System.Linq.Expressions.Expression Expression { get; }

        /// <summary>
        /// Gets the query provider that is associated with this data source.
        /// </summary>
        /// <returns>
        /// The <see cref="IQueryProvider"/> that is associated with this data source.
        /// </returns>
        public abstract IQueryProvider Provider { get; }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerator"/> that can be used to iterate through the collection.
        /// </returns>
        protected abstract IEnumerator GetEnumeratorInner();

        /// <summary>
        /// Gets the table content, sorted by the primary key (autoincrement).
        /// </summary>
        public abstract IEnumerable SortedRows { get; }

        /// <summary>
        /// Gets the data context this model table is associated with.
        /// </summary>
        protected DataContextBase ContextBase { get; private set; }

        /// <summary>
        /// Gets the data context this model table is associated with.
        /// </summary>
        public DataContext Context
        {
            // Returns null when the context is a DataContextBase but not a DataContext.
            get { return ContextBase as DataContext; }
        }
    }

    /// <summary>
    /// A typed model class.
    /// </summary>
    /// <typeparam name="T">The type of row in the database table.</typeparam>
    public class Table<T> : Table, ITable<T>
    {
        #region Fields

        /// <summary>
        /// The current query provider.
        /// </summary>
        private IQToolkit.Query<T> _query;

        /// <summary>
        /// The current meta table.
        /// </summary>
        private IMetaTable _metaTable;

        /// <summary>
        /// The current sorted query.
        /// </summary>
        private IQToolkit.Query<T> _sortedQuery;

        /// <summary>
        /// The current collection of tracked rows for updates.
        /// </summary>
        private LockedDictionary<T, TrackedRow<T>> _trackedRows;

        #endregion

        #region Public API

        /// <summary>
        /// Gets the type of the element(s) that are returned when the expression tree associated with this instance of
        /// <see cref="IQueryable"/> is executed.
        /// </summary>
        /// <returns>
        /// A <see cref="Type"/> that represents the type of the element(s) that are returned when the expression tree
        /// associated with this object is executed.
        /// </returns>
        public override Type ElementType
        {
            get { return typeof(T); }
        }

        /// <summary>
        /// Gets the expression tree that is associated with the instance of <see cref="IQueryable"/>.
        /// </summary>
        /// <returns>
        /// The <see cref="System.Linq.Expressions.Expression"/> that is associated with this instance of
        /// <see cref="IQueryable"/>.
        /// </returns>
        public override System.Linq.Expressions.Expression Expression
        {
            get { return _query.Expression; }
        }

        /// <summary>
        /// Gets the query provider that is associated with this data source.
        /// </summary>
        /// <returns>
        /// The <see cref="IQueryProvider"/> that is associated with this data source.
        /// </returns>
        public override IQueryProvider Provider
        {
            get { return _query.Provider; }
        }

        /// <summary>
        /// Gets the table as a meta table, which contains just the metadata about the underlying database table.
        /// </summary>
        /// <returns>
        /// The <see cref="IMetaTable"/> that is associated with this instance of <see cref="ITable"/>.
        /// </returns>
        public override IMetaTable Entity
        {
            get { return _metaTable; }
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="Table{T}"/> class.
        /// </summary>
        /// <param name="context">
        /// The current context.
        /// </param>
        /// <param name="queryProvider">
        /// The query provider for this type of datasource.
        /// </param>
        /// <param name="metaTable">
        /// The underlying database table.
        /// </param>
        public Table(DataContextBase context, IQueryProvider queryProvider, IMetaTable metaTable)
            : base(context)
        {
            _sortedQuery = null;

            // Create a constant query expression
            var expression = System.Linq.Expressions.Expression.Constant(this, typeof(ITable<T>));

            // Find the auto-increment column and use it (ordered) for a default sorted queries
            IMetaDataMember autoIncrement = metaTable.AutoIncrement();
            // Without an auto-increment member, _sortedQuery stays null and SortedRows returns the
            // unsorted query.
            if (autoIncrement != null)
            {
                var param = System.Linq.Expressions.Expression.Parameter(typeof(T), "x");
                // Builds Queryable.OrderBy<T, TKey>(table, x => x.Member). TKey comes from the
                // column spec and must match the member's type, or Expression.Call throws.
                _sortedQuery = new IQToolkit.Query<T>(queryProvider,
                    System.Linq.Expressions.Expression.Call(
                        typeof(System.Linq.Queryable),
                        "OrderBy",
                        new Type[] { typeof(T), autoIncrement.ColumnType },
                        new System.Linq.Expressions.Expression[]
                        {
                            expression,
                            System.Linq.Expressions.Expression.Lambda(
                                System.Linq.Expressions.Expression.MakeMemberAccess(param, autoIncrement.MemberInfo),
                                param
                            )
                        }
                    )
                );
            }

            _query = new IQToolkit.Query<T>(queryProvider, expression);

            _metaTable = metaTable;
            // Rows are keyed by the row object itself, so rows that compare equal under T's
            // equality share one tracking entry.
            _trackedRows = new LockedDictionary<T, TrackedRow<T>>();
        }

        /// <summary>
        /// Gets the table content, sorted by the primary key (autoincrement).
        /// </summary>
        public override IEnumerable SortedRows
        {
            get { return (_sortedQuery == null) ? _query : _sortedQuery; }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<T> GetEnumerator()
        {
            return _query.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerator"/> that can be used to iterate through the collection.
        /// </returns>
        protected override IEnumerator GetEnumeratorInner()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Attaches a row to the context so it can be updated without performing any queries.
        /// </summary>
        /// <param name="row">
        /// The row to update, cannot be null. The object provided must implement
        /// <see cref="INotifyPropertyChanging"/> to detect modifications.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="row"/> is null.
        /// </exception>
        public void Attach(T row)
        {
            Attach(null, row);
        }

        /// <summary>
        /// Attaches a row to the context so it can be updated without performing any queries.
        /// </summary>
        /// <param name="projectionName">
        /// The name of the projection i.e. the projection definition the attachment is under, or null if there is no
        /// projection.
        /// </param>
        /// <param name="row">
        /// The row to update, cannot be null. The object provided must implement
        /// <see cref="INotifyPropertyChanging"/> to detect modifications.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="row"/> is null.
        /// </exception>
        public void Attach(string projectionName, T row)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            // If the row is already tracked, GetOrAdd returns the existing track and no new one is
            // created. Repeating Attach is therefore harmless and keeps the projection name from
            // the first call. Attaching a row already queued for insert or delete throws.
            TrackedRow<T> track = _trackedRows.GetOrAdd(row, k => CreateTrackedRow(projectionName, k, SubmitAction.Update));
            if ((track == null) || (track.Action != SubmitAction.Update))
            {
                throw new InvalidOperationException("row cannot be updated");
            }
        }

        /// <summary>
        /// Detaches a row from the context so it no longer gets updated.
        /// </summary>
        /// <param name="row">
        /// The row to stop updating if already updating, otherwise does nothing. Cannot be null.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="row"/> is null.
        /// </exception>
        public void Detach(T row)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            TrackedRow<T> track;
            // An untracked row is ignored. A tracked row is also cleared from the context by its
            // sequence.
            if (_trackedRows.TryRemove(row, out track))
            {
                UnhookRow(row, track, true);
            }
        }

        /// <summary>
        /// Removes row from its underlying datastore table logically.
        /// </summary>
        /// <param name="row">The row to delete, cannot be null.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="row"/> is null.
        /// </exception>
        public void DeleteOnSubmit(T row)
        {
            DeleteOnSubmit(null, row);
        }

        /// <summary>
        /// Removes row from its underlying datastore table logically.
        /// </summary>
        /// <param name="projectionName">
        /// The name of the projection i.e. the projection definition the deletion is under, or null if there is no
        /// projection.
        /// </param>
        /// <param name="row">The row to delete, cannot be null.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="row"/> is null.
        /// </exception>
        public void DeleteOnSubmit(string projectionName, T row)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            // A row already tracked for update or insert cannot be switched to delete. This throws
            // and leaves the existing track in place.
            TrackedRow<T> track = _trackedRows.GetOrAdd(row, k => CreateTrackedRow(projectionName, k, SubmitAction.Delete));
            if ((track == null) || (track.Action != SubmitAction.Delete))
            {
                throw new InvalidOperationException("row cannot be deleted");
            }
        }

        /// <summary>
        /// Adds a row to be inserted into its underlying datastore table on submit.
        /// </summary>
        /// <param name="row">The row to insert, cannot be null.</param>
        public void InsertOnSubmit(T row)
        {
            InsertOnSubmit(null, row);
        }

        /// <summary>
        /// Adds a row to be inserted into its underlying datastore table on submit.
        /// </summary>
        /// <param name="projectionName">
        /// The name of the projection i.e. the projection definition the insertion is under, or null if there is no
        /// projection.
        /// </param>
        /// <param name="row">The row to insert, cannot be null.</param>
        public void InsertOnSubmit(string projectionName, T row)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            // As with delete, only a row that is untracked or already queued for insert passes.
            TrackedRow<T> track = _trackedRows.GetOrAdd(row, k => CreateTrackedRow(projectionName, k, SubmitAction.Insert));
            if ((track == null) || (track.Action != SubmitAction.Insert))
            {
                throw new InvalidOperationException("row cannot be inserted");
            }
        }

        /// <summary>
        /// Attempts to retrieve the original snapshot of a tracked version of the specified row, if it is currently
        /// being tracked (i.e. it has been found, inserted, deleted or updated). Returns the same value if the row
        /// is not being tracked, or null if the specified row is null.
        /// </summary>
        /// <param name="row">
        /// The row to try to find in the tracked rows, or null.
        /// </param>
        /// <returns>
        /// The first version of the row from the database, or still values from a newly-inserted row, or the same value
        /// as <paramref name="row"/> if there is no equivalent tracked row, or null if <paramref name="row"/> is null.
        /// </returns>
        public T GetOriginalRow(T row)
        {
            TrackedRow<T> track = null;
            if (row != null)
            {
                _trackedRows.TryGetValue(row, out track);
            }
            // An untracked row comes back unchanged. A cloned update returns a new copy of its
            // snapshot on each call.
            return (track == null) ? row : track.OriginalRow;
        }

        /// <summary>
        /// Gets the changes to a specified row, based on its tracked snapshot.
        /// </summary>
        /// <param name="row">
        /// The row to lookup.
        /// </param>
        /// <returns>
        /// Zero or more database modifications, or null if the row is not tracked.
        /// </returns>
        public IEnumerable<ModifiedMemberInfo> GetRowModifications(T row)
        {
            TrackedRow<T> track = null;
            if (row != null)
            {
                _trackedRows.TryGetValue(row, out track);
            }
            // Null means the row is untracked or its track keeps no modifications, as with inserts
            // and deletes.
            return (track == null) ? null : track.ModifiedMembers;
        }

        /// <summary>
        /// Attaches a row to the context so it can be updated without performing any queries.
        /// </summary>
        /// <param name="row">
        /// The row to update, cannot be null. The object provided must implement
        /// <see cref="INotifyPropertyChanging"/> to detect modifications.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="row"/> is null.
        /// </exception>
        public override void Attach(object row)
        {
            // The object overloads cast to T. A wrong type throws InvalidCastException. A null row
            // passes the cast when T is a reference type and is then rejected with
            // ArgumentNullException.
            Attach((T)row);
        }

        /// <summary>
        /// Attaches a row to the context so it can be updated without performing any queries.
        /// </summary>
        /// <param name="projectionName">
        /// The name of the projection i.e. the projection definition the attachment is under, or null if there is no
        /// projection.
        /// </param>
        /// <param name="row">
        /// The row to update, cannot be null. The object provided must implement
        /// <see cref="INotifyPropertyChanging"/> to detect modifications.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="row"/> is null.
        /// </exception>
        public override void Attach(string projectionName, object row)
        {
            Attach(projectionName, (T)row);
        }

        /// <summary>
        /// Detaches a row from the context so it no longer gets updated.
        /// </summary>
        /// <param name="row">
        /// The row to stop updating if already updating, otherwise does nothing. Cannot be null.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="row"/> is null.
        /// </exception>
        public override void Detach(object row)
        {
            Detach((T)row);
        }

        /// <summary>
        /// Removes row from its underlying datastore table logically.
        /// </summary>
        /// <param name="row">The row to delete, cannot be null.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="row"/> is null.
        /// </exception>
        public override void DeleteOnSubmit(object row)
        {
            DeleteOnSubmit((T)row);
        }

        /// <summary>
        /// Removes row from its underlying datastore table logically.
        /// </summary>
        /// <param name="projectionName">
        /// The name of the projection i.e. the projection definition the deletion is under, or null if there is no
        /// projection.
        /// </param>
        /// <param name="row">The row to delete, cannot be null.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="row"/> is null.
        /// </exception>
        public override void DeleteOnSubmit(string projectionName, object row)
        {
            DeleteOnSubmit(projectionName, (T)row);
        }

        /// <summary>
        /// Adds a row to be inserted into its underlying datastore table on submit.
        /// </summary>
        /// <param name="row">The row to insert, cannot be null.</param>
        public override void InsertOnSubmit(object row)
        {
            InsertOnSubmit((T)row);
        }

        /// <summary>
        /// Adds a row to be inserted into its underlying datastore table on submit.
        /// </summary>
        /// <param name="projectionName">
        /// The name of the projection i.e. the projection definition the insertion is under, or null if there is no
        /// projection.
        /// </param>
        /// <param name="row">The row to insert, cannot be null.</param>
        public override void InsertOnSubmit(string projectionName, object row)
        {
            InsertOnSubmit(projectionName, (T)row);
        }

        /// <summary>
        /// Attempts to retrieve the original snapshot of a tracked version of the specified row, if it is currently
        /// being tracked (i.e. it has been found, inserted, deleted or updated). Returns the same value if the row
        /// is not being tracked, or null if the specified row is null.
        /// </summary>
        /// <param name="row">
        /// The row to try to find in the tracked rows, or null.
        /// </param>
        /// <returns>
        /// The first version of the row from the database, or still values from a newly-inserted row, or the same value
        /// as <paramref name="row"/> if there is no equivalent tracked row, or null if <paramref name="row"/> is null.
        /// </returns>
        public override object GetOriginalRow(object row)
        {
            return GetOriginalRow((T)row);
        }

        /// <summary>
        /// Gets the changes to a specified row, based on its tracked snapshot.
        /// </summary>
        /// <param name="row">
        /// The row to lookup.
        /// </param>
        /// <returns>
        /// Zero or more database modifications, or null if the row is not tracked.
        /// </returns>
        public override IEnumerable<ModifiedMemberInfo> GetRowModifications(object row)
        {
            return GetRowModifications((T)row);
        }

        /// <summary>
        /// Selects all rows in the table that match the specified keys.
        /// </summary>
        /// <param name="keys">
        /// An enumerable collection of keys to search for. This must be ordered with respect to the distinct
        /// component (i.e the row key).
        /// </param>
        /// <returns>
        /// The rows found (0:N).
        /// </returns>
        public IEnumerable<T> FindAll(IEnumerable<ObjPrimaryKey> keys)
        {
            // Rows found for the keys but not of type T are dropped. The result is copied to an
            // array, so it does not change if the context does later.
            return ContextBase.FindAll(keys).Values.OfType<T>().ToArray();
        }

        public T Find(ObjPrimaryKey key)
        {
            var value = ContextBase.Find(key);
            // A missing row, or one of another type, yields default(T).
            return (value is T) ? (T)value : default(T);
        }

        #endregion

        internal override void ResetAutoIncrement(IMetaDataMember autoIncrement)
        {
            if (autoIncrement != null)
            {
                foreach (var tracked in _trackedRows.Values)
                {
                    // Only inserted rows have their auto-increment value reset to 0. Updates and
                    // deletes keep their keys.
                    if (tracked.Action == SubmitAction.Insert)
                    {
                        autoIncrement.SetValue(tracked.CurrentRow, 0);
                    }
                }
            }
        }

        internal override void ClearChanges()
        {
            foreach(var kvp in _trackedRows)
            {
                // Passes false, unlike Detach, so the context's entries are not nulled one by one.
                // Every track is unhooked before the dictionary is emptied.
                UnhookRow(kvp.Key, kvp.Value, false);
            }
            _trackedRows.Clear();
        }

        private void UnhookRow(T row, TrackedRow<T> track, bool setNull)
        {
            if (setNull)
            {
                ContextBase.NullTrackedRow(track.Sequence);
            }

            // Only update tracks subscribe to PropertyChanging, so only they need unsubscribing.
            // For a cloned update the row has no such event and nothing is removed.
            if (track.Action == SubmitAction.Update)
            {
                // unhook for specific modification events
                var npc = row as INotifyPropertyChanging;
                if (npc != null)
                {
                    npc.PropertyChanging -= track.OnPropertyChanging;
                }
            }
        }

        private TrackedRow<T> CreateTrackedRow(string projectionName, T row, SubmitAction action)
        {
            TrackedRow<T> track;

            // The id is taken before the track is built, so a constructor that throws, for example
            // on a row type mismatch, still uses up a sequence number.
            int sequence = ContextBase.NextTrackId();
            switch (action)
            {
                case SubmitAction.Update:
                    // track modifications appropriately, for this class or base class
                    var npc = row as INotifyPropertyChanging;
                    // Rows that raise PropertyChanging, including every RowBase, get a hooked
                    // update. Other rows are tracked against a cloned snapshot.
                    if (npc != null)
                    {
                        track = new HookedUpdate<T>(sequence, projectionName, Entity, row);
                        // This subscription must be removed in UnhookRow. Otherwise the row keeps
                        // sending changes to a track that is no longer held.
                        npc.PropertyChanging += track.OnPropertyChanging;
                    }
                    else
                    {
                        track = new ClonedUpdate<T>(sequence, projectionName, Entity, row);
                    }
                    break;
                case SubmitAction.Insert:
                    track = new TrackedInsert<T>(sequence, projectionName, Entity, row);
                    break;
                case SubmitAction.Delete:
                    track = new TrackedDelete<T>(sequence, projectionName, Entity, row);
                    break;
                default:
                    throw new NotSupportedException("Invalid SubmitAction");
            }

            // The track is registered with the context inside the GetOrAdd factory, before the
            // caller checks its action.
            ContextBase.AddTrackedRow(track);
            return track;
        }
    }
}
