using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Database;

namespace WelriVio.Data
{
    /// <summary>
    /// Tracking for updated rows that raise <see cref="INotifyPropertyChanging.PropertyChanging"/>: the value a
    /// member had before its first change is kept, so no clone of the row is needed.
    /// </summary>
    /// <typeparam name="T">
    /// The .NET type that maps to the row in the database.
    /// </typeparam>
    internal class HookedUpdate<T> : TrackedRow<T>
    {
        /// <summary>
        /// The original value of each member changed since tracking started.
        /// </summary>
        private readonly LockedDictionary<IMetaDataMember, object> m_originals;

        public HookedUpdate(int sequence, string projectionName, IMetaTable table, T currentRow)
            : base(sequence, projectionName, table, currentRow)
        {
            m_originals = new LockedDictionary<IMetaDataMember, object>();
        }

        public override SubmitAction Action
        {
            get { return SubmitAction.Update; }
        }

        /// <summary>
        /// A copy of the row with the original values put back.
        /// </summary>
        public override T OriginalRow
        {
            get
            {
                var original = (T)Table.CloneRow(CurrentRow);
                foreach (var pair in m_originals)
                {
                    pair.Key.SetValue(original, pair.Value);
                }
                return original;
            }
        }

        /// <summary>
        /// Members whose value now differs from the original; a member set back to its original
        /// value does not count.
        /// </summary>
        public override IEnumerable<ModifiedMemberInfo> ModifiedMembers
        {
            get
            {
                return m_originals
                    .Where(x => !object.Equals(x.Key.GetValue(CurrentRow), x.Value))
                    .Select(x => new ModifiedMemberInfo(x.Key, x.Value))
                    .ToArray();
            }
        }

        /// <summary>
        /// Only the first change of a member records its value; names that are no data member are
        /// ignored.
        /// </summary>
        protected override void OnPropertyChanging(T row, string propertyName)
        {
            var member = Table.DataMembers.FirstOrDefault(x => x.PropertyName == propertyName);
            if (member != null)
            {
                m_originals.GetOrAdd(member, x => x.GetValue(row));
            }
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

            var modified = ModifiedMembers.ToArray();
            if (modified.Any())
            {
                // As for cloned updates, only the key and the changed members are written.
                var found = new HashSet<IMetaDataMember>(handler.Key);
                found.UnionWith(modified.Select(x => x.Member));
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
}
