using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WelriVio.Database;
using WelriVio.Utility;

namespace WelriVio.Data
{
    /// <summary>
    /// Base class for all tracked (uncommitted) rows.
    /// </summary>
    internal abstract class TrackedRow
    {
        /// <summary>
        /// The action to perform on a submit.
        /// </summary>
        public abstract SubmitAction Action { get; }

        /// <summary>
        /// The current version of the row. This must be accurate for overall ordering of updates, deletes and inserts.
        /// </summary>
        public abstract object Current { get; }

        /// <summary>
        /// The original version of the row. This is somewhat arbitrary and will simply be the same as Current for
        /// inserted rows, may be a clone of Current for updates (i.e. if the row is not INotifyPropertyChanging), or
        /// may merely be the latest database image known to this context.
        /// </summary>
        public abstract object Original { get; }

        /// <summary>
        /// The modified members of the row, or null if this class does not track modifications.
        /// </summary>
        public abstract IEnumerable<ModifiedMemberInfo> ModifiedMembers { get; }

        /// <summary>
        /// Initialises a new instance of the <see cref="TrackedRow"/> class.
        /// </summary>
        /// <param name="sequence">
        /// The tracking sequence value. This is important for maintaining the overall propagation order for updates
        /// to the underlying database.
        /// </param>
        /// <param name="projectionName">
        /// The optional projection name to track against.
        /// </param>
        /// <param name="table">
        /// The underlying database table.
        /// </param>
        public TrackedRow(int sequence, string projectionName, IMetaTable table)
        {
            // This check runs before the derived constructor reads table.RowType, so a null table
            // is reported here as an argument error.
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            // Sequence is fixed for the life of the track and identifies it to the context, for
            // example when the context's entry is cleared.
            Sequence = sequence;
            ProjectionName = projectionName;
            Table = table;
        }

        /// <summary>
        /// Gets the tracking sequence number, which is used to order the operations under certain conditions.
        /// </summary>
        public int Sequence { get; private set; }

        /// <summary>
        /// Gets the projection name for the edit, if any.
        /// </summary>
        public string ProjectionName { get; private set; }

        /// <summary>
        /// Gets the underlying database table.
        /// </summary>
        public IMetaTable Table { get; private set; }

        /// <summary>
        /// Maintains the current state of the row in the database.
        /// </summary>
        /// <param name="handler">
        /// The database handler for the current row. This operation is mandatory.
        /// </param>
        /// <param name="accessor">
        /// Used to modify a set of underlying columns, or null.
        /// </param>
        public abstract void ModifyRow(DbRowHandler handler, RowValueAccessor accessor);
    }

    /// <summary>
    /// Base class for all tracked (uncommitted) rows.
    /// </summary>
    /// <typeparam name="T">
    /// The .NET type that maps to the row in the Oracle database.
    /// </typeparam>
    internal abstract class TrackedRow<T> : TrackedRow
    {
        /// <summary>
        /// Gets the current version of the row.
        /// </summary>
        public T CurrentRow { get; private set; }

        /// <summary>
        /// Gets the current version of the row.
        /// </summary>
        public override object Current
        {
            get { return CurrentRow; }
        }

        /// <summary>
        /// Gets the original version of the row, as a typed row value.
        /// </summary>
        public virtual T OriginalRow
        {
            // By default the original is the current row itself, which is the case for inserts and
            // deletes.
            get { return CurrentRow; }
        }

        /// <summary>
        /// Gets the original version of the row.
        /// </summary>
        public override object Original
        {
            get { return OriginalRow; }
        }

        /// <summary>
        /// Tracking for modified members.
        /// </summary>
        public override IEnumerable<ModifiedMemberInfo> ModifiedMembers
        {
            // Only update tracks report modifications. Inserts and deletes return null.
            get { return null; }
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="TrackedRow{T}"/> class.
        /// </summary>
        /// <param name="sequence">
        /// The tracking sequence value. This is important for maintaining the overall propagation order for updates
        /// to the underlying database.
        /// </param>
        /// <param name="projectionName">
        /// The optional projection name to track against.
        /// </param>
        /// <param name="table">
        /// The underlying database table.
        /// </param>
        /// <param name="currentRow">
        /// The current version of the .NET type that maps to the Oracle row.
        /// </param>
        public TrackedRow(int sequence, string projectionName, IMetaTable table, T currentRow)
            : base(sequence, projectionName, table)
        {
            // The row type must match T exactly, so a table whose row type is a subclass or base
            // class of T is rejected.
            if (table.RowType != typeof(T))
            {
                throw new ArgumentOutOfRangeException("table");
            }

            // This check can only be true for reference or nullable T.
            if (currentRow == null)
            {
                throw new ArgumentNullException("currentRow");
            }

            CurrentRow = currentRow;
        }

        /// <summary>
        /// Processes the <see cref="INotifyPropertyChanging.PropertyChanging"/> event for a row.
        /// </summary>
        /// <param name="sender">
        /// The row that raised the event.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        public void OnPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Throws InvalidCastException if the sender is not a T.
            OnPropertyChanging((T)sender, e.PropertyName);
        }

        /// <summary>
        /// Handles the <see cref="INotifyPropertyChanging.PropertyChanging"/> event for a row.
        /// </summary>
        /// <param name="row">
        /// The row that raised the event.
        /// </param>
        /// <param name="propertyName">
        /// The name of the property that is changing.
        /// </param>
        protected virtual void OnPropertyChanging(T row, string propertyName)
        {
        }
    }

    /// <summary>
    /// Tracking for deleted rows.
    /// </summary>
    /// <typeparam name="T">
    /// The .NET type that maps to the row in the Oracle database.
    /// </typeparam>
    internal class TrackedDelete<T> : TrackedRow<T>
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="TrackedDelete{T}"/> class.
        /// </summary>
        /// <param name="sequence">
        /// The tracking sequence value. This is important for maintaining the overall propagation order for updates
        /// to the underlying database.
        /// </param>
        /// <param name="projectionName">
        /// The optional projection name to track against.
        /// </param>
        /// <param name="table">
        /// The underlying database table.
        /// </param>
        /// <param name="currentRow">
        /// The row having no changes, or previous changes, i.e. the row has no changes to submit.
        /// </param>
        public TrackedDelete(int sequence, string projectionName, IMetaTable table, T currentRow)
            : base(sequence, projectionName, table, currentRow)
        {
        }

        /// <summary>
        /// Gets an action for the tracked row.
        /// </summary>
        public override SubmitAction Action
        {
            get { return SubmitAction.Delete; }
        }

        public override void ModifyRow(DbRowHandler handler, RowValueAccessor accessor)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            // Deletes and inserts ignore the accessor and pass the whole row to the handler.
            handler.Delete(CurrentRow);
        }
    }

    /// <summary>
    /// Tracking for newly inserted rows.
    /// </summary>
    /// <typeparam name="T">
    /// The .NET type that maps to the row in the Oracle database.
    /// </typeparam>
    internal class TrackedInsert<T> : TrackedRow<T>
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="TrackedInsert{T}"/> class.
        /// </summary>
        /// <param name="sequence">
        /// The tracking sequence value. This is important for maintaining the overall propagation order for updates
        /// to the underlying database.
        /// </param>
        /// <param name="projectionName">
        /// The optional projection name to track against.
        /// </param>
        /// <param name="table">
        /// The underlying database table.
        /// </param>
        /// <param name="currentRow">
        /// The current state of the row, i.e. the row to insert.
        /// </param>
        public TrackedInsert(int sequence, string projectionName, IMetaTable table, T currentRow)
            : base(sequence, projectionName, table, currentRow)
        {
        }

        /// <summary>
        /// Gets an action for the tracked row.
        /// </summary>
        public override SubmitAction Action
        {
            get { return SubmitAction.Insert; }
        }

        public override void ModifyRow(DbRowHandler handler, RowValueAccessor accessor)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            handler.Insert(CurrentRow);
        }
    }

    /// <summary>
    /// Tracking for updated rows that do not have changing property events.
    /// </summary>
    /// <typeparam name="T">
    /// The .NET type that maps to the row in the Oracle database.
    /// </typeparam>
    /// <remarks>
    /// Any row (type T) that has the <see cref="INotifyPropertyChanging"/> interface implemented
    /// will use the hooked update mechanism instead of this 'dumb' mechanism.
    /// </remarks>
    internal class ClonedUpdate<T> : TrackedRow<T>
    {
        /// <summary>
        /// The replicated original version of this row.
        /// </summary>
        private T m_original;

        /// <summary>
        /// Initialises a new instance of the <see cref="ClonedUpdate{T}"/> class.
        /// </summary>
        /// <param name="sequence">
        /// The tracking sequence value. This is important for maintaining the overall propagation order for updates
        /// to the underlying database.
        /// </param>
        /// <param name="projectionName">
        /// The optional projection name to track against.
        /// </param>
        /// <param name="table">
        /// The underlying database table.
        /// </param>
        /// <param name="currentRow">
        /// The current state of the row before editing.
        /// </param>
        public ClonedUpdate(int sequence, string projectionName, IMetaTable table, T currentRow)
            : base(sequence, projectionName, table, currentRow)
        {
            // The snapshot is taken when tracking starts. Edits made to the row before this point
            // count as unchanged.
            m_original = (T)table.CloneRow(currentRow);
        }

        /// <summary>
        /// Gets an action for the tracked row.
        /// </summary>
        public override SubmitAction Action
        {
            get { return SubmitAction.Update; }
        }

        /// <summary>
        /// Gets the original version of the row, as a typed row value.
        /// </summary>
        public override T OriginalRow
        {
            // A fresh clone on every call stops callers from altering the stored snapshot.
            get { return (T)Table.CloneRow(m_original); }
        }

        /// <summary>
        /// Tracking for modified members.
        /// </summary>
        public override IEnumerable<ModifiedMemberInfo> ModifiedMembers
        {
            // Compares the live row with the snapshot on each access, so the result reflects any
            // edits made since the last call.
            get { return Table.GetModifications(CurrentRow, m_original); }
        }

        public override void ModifyRow(DbRowHandler handler, RowValueAccessor accessor)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            if (accessor == null)
            {
                throw new ArgumentNullException("accessor");
            }

            var modified = ModifiedMembers;
            // When no members differ from the snapshot, no update is sent at all.
            if ((modified != null) && modified.Any())
            {
                // Key members are always included alongside the modified ones. For example, a key
                // of RowId plus a changed Name gives the set {RowId, Name}.
                var found = new HashSet<IMetaDataMember>(handler.Key);
                found.UnionWith(modified.Select(x => x.Member));
                // The member restriction applies only for this one Update call. The finally block
                // clears it even if Update throws, so later operations see all members again.
                accessor.SetFoundMembers(found);
                try
                {
                    handler.Update(CurrentRow);
                }
                finally
                {
                    accessor.SetFoundMembers(null);
                }
            }
        }
    }

    /// <summary>
    /// Implementation of the change set. Used internally by the data context to return the current changes.
    /// </summary>
    internal class ChangeSet : IChangeSet
    {
        /// <summary>
        /// The current collection of deleted items.
        /// </summary>
        private ICollection<object> m_deletes;

        /// <summary>
        /// The current collection of inserted items.
        /// </summary>
        private ICollection<object> m_inserts;

        /// <summary>
        /// The current collection of updated items.
        /// </summary>
        private ICollection<object> m_updates;

        /// <summary>
        /// Initialises a new instance of the <see cref="ChangeSet"/> class.
        /// </summary>
        public ChangeSet()
        {
            // Lists keep rows in the order AddChange is called.
            m_deletes = new List<object>();
            m_inserts = new List<object>();
            m_updates = new List<object>();
        }

        /// <summary>
        /// Gets all rows that were deleted.
        /// </summary>
        public IEnumerable<object> Deletes
        {
            get { return m_deletes; }
        }

        /// <summary>
        /// Gets all rows that were inserted.
        /// </summary>
        public IEnumerable<object> Inserts
        {
            get { return m_inserts; }
        }

        /// <summary>
        /// Gets all rows that were updated.
        /// </summary>
        public IEnumerable<object> Updates
        {
            get { return m_updates; }
        }

        /// <summary>
        /// Adds a tracked row to the change set.
        /// </summary>
        /// <param name="track">
        /// The row to add.
        /// </param>
        internal void AddChange(TrackedRow track)
        {
            // A null track, or one whose action is none of the three, is ignored.
            if (track != null)
            {
                switch (track.Action)
                {
                    case SubmitAction.Delete:
                        m_deletes.Add(track.Current);
                        return;
                    case SubmitAction.Insert:
                        m_inserts.Add(track.Current);
                        return;
                    case SubmitAction.Update:
                        m_updates.Add(track.Current);
                        return;
                }
            }
        }
    }
}
